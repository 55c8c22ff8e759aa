/*
 * Marks its GameObject in Awake so it survives scene loads instead of being destroyed.
 */
using UnityEngine;

namespace Assets.Scripts.Core.utils
{
    class BugFixCamera : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
