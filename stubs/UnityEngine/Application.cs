// Stand-in for UnityEngine.Application (a desktop player; paths come from Engine).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static string version
		{
			// Fixed here; Unity returns the version set for the built application.
			get { return "3.0.0"; }
		}

		// Nothing goes online from the stand-in.
		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.NotReachable; }
		}

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(Engine.DataPath);
				return Engine.DataPath;
			}
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		// Records the request (Engine.QuitRequested) and raises OnApplicationQuit.
		public static void Quit()
		{
			// This only sets a flag and raises OnApplicationQuit, whereas Unity's player would
			// actually shut down.
			Engine.QuitRequested = true;
			Engine.Broadcast("OnApplicationQuit", new object[0]);
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (logMessageReceived != null)
			{
				logMessageReceived(condition, stackTrace, type);
			}
		}
	}
}
