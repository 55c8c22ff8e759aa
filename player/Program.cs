using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the game from the Bootstrap scene, prints what it logs, and ends with 0 once
/// the front page has started (1 when it did not within the bound of frames).
/// </summary>
public static class Program
{
	const int maxFrames = 3000;

	public static int Main(string[] args)
	{
		string dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "island-game-data");
		Application.logMessageReceived += (condition, stackTrace, type) => {
			Console.WriteLine(type + ": " + condition + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
		};
		Player player = new Player(dataPath);
		player.Open();
		bool started = player.RunUntil(() => player.frontpageStarted, maxFrames);
		Console.WriteLine(started ? "Front page started at frame " + Time.frameCount : "Front page not started within " + maxFrames + " frames");
		return started ? 0 : 1;
	}
}
