using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Core.helpers
{
	/// <summary>
	/// Singleton that loads queued Resources paths one after the other in a coroutine, reports each
	/// loaded file with its id and then reports the empty queue.
	/// </summary>
	public class ResourceLoader : MonoBehaviour
	{
		public delegate void QueueEvent();
		public delegate void FileEvent(string id, Object asset);

		public event QueueEvent OnQueueEmpty;
		public event FileEvent OnFileLoaded;

		private static ResourceLoader _instance;

		private Queue<string> queuedIds = new Queue<string>();
		private Queue<string> queuedPaths = new Queue<string>();
		private bool isLoading;

		/// <summary>
		/// Created lazily on a new GameObject kept across scene loads.
		/// </summary>
		public static ResourceLoader Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject loader = new GameObject();
					loader.name = "_ResourceLoader";
					DontDestroyOnLoad(loader);
					_instance = loader.AddComponent<ResourceLoader>();
				}
				return _instance;
			}
		}

		/// <summary>
		/// ids and resourcePaths go in pairs. The files load on later frames, so handlers attached
		/// right after this call still hear about them.
		/// </summary>
		public void LoadResources(string[] ids, string[] resourcePaths)
		{
			for (int i = 0; i < ids.Length; i++)
			{
				queuedIds.Enqueue(ids[i]);
				queuedPaths.Enqueue(resourcePaths[i]);
			}
			if (!isLoading)
			{
				isLoading = true;
				StartCoroutine(DoLoadQueue());
			}
		}

		private IEnumerator DoLoadQueue()
		{
			// Yield once first, so even an empty request is reported on a later frame.
			yield return null;
			while (queuedIds.Count > 0)
			{
				string id = queuedIds.Dequeue();
				string path = queuedPaths.Dequeue();
				ResourceRequest request = Resources.LoadAsync<Object>(path);
				yield return request;
				if (request.asset == null)
				{
					Debug.LogWarning("[ResourceLoader] > No resource at " + path);
				}
				else if (OnFileLoaded != null)
				{
					OnFileLoaded(id, request.asset);
				}
			}
			isLoading = false;
			if (OnQueueEmpty != null)
			{
				OnQueueEmpty();
			}
		}
	}
}
