// Stand-in for UnityEngine.SceneManagement.Scene (a name; no scene files exist).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int handle;
		private string sceneName;

		internal Scene(int handle, string name)
		{
			this.handle = handle;
			sceneName = name;
		}

		public string name
		{
			get { return sceneName; }
		}

	}
}
