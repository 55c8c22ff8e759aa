/*
 * Reads and writes one XDocument of game state at
 * Application.persistentDataPath/directory/filename. Init must set those path parts before Save or
 * Load. Load leaves SavedState null when the file is missing, and Save creates the directory
 * before writing SavedState. The helpers list or recursively delete folders under the persistent
 * data path. The protected virtual members let subclasses change the path, the directory creation
 * and the loading.
 */
using UnityEngine;
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;

namespace model {
	public class LocalStorage {

		private XDocument savedState;

		private string persistantDirectory = string.Empty;

		protected string _persistantFilename = string.Empty;

		protected string _defaultStatePath = string.Empty;

		public LocalStorage() {}
		
		public XDocument SavedState {
			get {
				return savedState;
			}

			set {
				savedState = value;
			}
		}

		public string PersistantDirectory {
			get {
				return persistantDirectory;
			}
			set {
				persistantDirectory = value;
			}
		}

		public void Init(string persistentDirectoryName, string persistentFileName, string defaultStatePath) {
			PersistantDirectory = persistentDirectoryName;
			_persistantFilename = persistentFileName;
			_defaultStatePath = defaultStatePath;
		}

		/// <summary>
		/// Requires SavedState to be set, since its Save is called directly.
		/// </summary>
		public virtual void Save() {
			CreateUserDirectory();
			savedState.Save(GetPersistentPath());
		}

		public void Load() {
			SavedState = LoadState();
		}

		public void RemoveSavedState(string slotId) {
			Debug.Log("File to delete: " + Application.persistentDataPath + "/GameState/" + slotId);
			DeleteFile("/GameState/" + slotId);
		}

		/// <summary>
		/// Deletes a folder and everything under it, relative to the persistent data path. A
		/// missing folder is skipped without error.
		/// </summary>
		public void DeleteFile(string path) {
			if (Directory.Exists(Application.persistentDataPath + "/" + path)) {
				Directory.Delete(Application.persistentDataPath + "/" + path, true);
			}
		}

		/// <summary>
		/// Returns the names of the immediate subfolders only. The list is empty when the folder
		/// does not exist.
		/// </summary>
		public List<string> GetDirectories(string path) {
			List<string> list = new List<string>();

			string appPath = Application.persistentDataPath + "/" + path;

			if (!Directory.Exists(appPath)) {
				return list;
			}

			string[] paths = Directory.GetDirectories(appPath);

			foreach(string s in paths)
			{
				// Keeps only the last path segment, whatever separator the platform uses.
				list.Add(Path.GetFileName(s));
			}

			return list;
		}

		/// <summary>
		/// Returns null rather than throwing when no saved file exists, so callers must check
		/// SavedState before use.
		/// </summary>
		protected virtual XDocument LoadState()
		{
			if(!File.Exists(GetPersistentPath()))
			{
				Debug.Log("[LocalStorage] File does not exist: " + GetPersistentPath());
				return null;
			}
			
			return XDocument.Load(GetPersistentPath());
		}

		protected virtual string GetPersistentPath() {
			return Application.persistentDataPath +"/"+ PersistantDirectory +"/"+ _persistantFilename;
		}
		
		protected virtual void CreateUserDirectory() {
			Directory.CreateDirectory(Application.persistentDataPath +"/"+ PersistantDirectory+"/");
		}
	}
}
