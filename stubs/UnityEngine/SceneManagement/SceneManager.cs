// Stand-in for UnityEngine.SceneManagement.SceneManager (a load destroys what is not kept and raises sceneLoaded).
using System;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The player places a scene's content in this handler.
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return Engine.ActiveScene;
		}

		// Outside a frame the load happens now; during a frame it happens at the end of that frame.
		public static void LoadScene(string sceneName)
		{
			if (Engine.InFrame)
			{
				AsyncOperation op = new AsyncOperation();
				op.sceneName = sceneName;
				op.progress = 0.9f;
				op.readyFrame = Time.frameCount;
			}
			else
			{
				Engine.LoadScene(sceneName);
			}
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			op.sceneName = sceneName;
			return op;
		}

		internal static void RaiseSceneLoaded(Scene scene)
		{
			if (sceneLoaded == null)
			{
				return;
			}
			foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
			{
				try
				{
					handler(scene, LoadSceneMode.Single);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
