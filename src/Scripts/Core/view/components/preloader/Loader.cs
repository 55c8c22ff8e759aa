/*
 * Scene root for the preloader scene that initialises itself on Awake.
 */
using UnityEngine;

namespace Scripts.Core.view.components.preloader
{
    public class Loader : SceneRoot, ISceneRoot
    {
	public void Awake()
        {
            Init();
        }
        
    }
}
