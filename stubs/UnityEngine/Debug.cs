// Stand-in for UnityEngine.Debug (raises Application.logMessageReceived; drawing is a no-op).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message, Object context = null)
		{
			Application.RaiseLog(Text(message), "", LogType.Log);
		}

		public static void LogWarning(object message, Object context = null)
		{
			Application.RaiseLog(Text(message), "", LogType.Warning);
		}

		public static void LogError(object message, Object context = null)
		{
			Application.RaiseLog(Text(message), "", LogType.Error);
		}

		public static void LogException(Exception exception, Object context = null)
		{
			Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			LogWarning(string.Format(format, args));
		}

		/// <summary>
		/// Draws nothing; Unity shows these lines in the editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true)
		{
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
