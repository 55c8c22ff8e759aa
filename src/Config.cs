/*
 * Holds static settings for the app: debug switches, platform checks, base paths for loading data,
 * and game tuning constants. The debug getters combine their own flag with ALLOW_DEBUGGING, so
 * turning that off disables them whatever their flags hold. The three sitemap paths join the same
 * file name to an external, a persistent and a prepackaged base, each chosen by the running
 * platform or by the private web state.
 */
using UnityEngine;
using System.IO;
using model;

public class Config
{
	private enum WEBSTATE
	{
		LIVE,
		STAGE,
	}

	/// <summary>
	/// Read only by externalAssetsPath; starts as STAGE and nothing in this class changes it.
	/// </summary>
	private static WEBSTATE state = WEBSTATE.STAGE;

	public static string STARTUP_SCENE = "Frontpage";

	public static bool DEBUG_UNLOCK_ALL_MODELS = true;
	
	public static string DEBUG_MODEL { get; set; }
	
	public static bool ALLOW_DEBUGGING = false;
	private static bool load_debuggame;
	public static bool DEBUG_LOAD_GAME {
		// True only when ALLOW_DEBUGGING and the private flag are both set.
		get { return ALLOW_DEBUGGING && load_debuggame; }
	}
	
	private static string _startIsland;
	
	public static string START_ISLAND {
		get { return _startIsland; }
		set {
			_startIsland = value;
		}
	}

	private static bool unlock_all_islands = false;
	public static bool DEBUG_UNLOCK_ALL_ISLANDS {
		get { return ALLOW_DEBUGGING && unlock_all_islands; }
		// The setter stores the flag even while debugging is off, and the flag takes effect if
		// ALLOW_DEBUGGING is later turned on.
		set { unlock_all_islands = value; }
	}

	#region Platform support

	public static bool isWebPlayer {
		get {
			return false;
		}
	}

	public static bool isAndroid {
		get {
			return Application.platform == RuntimePlatform.Android;
		}
	}

	public static bool isiPhone {
		get {
			return Application.platform == RuntimePlatform.IPhonePlayer;
		}
	}
	
	public static bool isStandaloneTest
	{
		get { return 
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.WindowsPlayer;
		}
	}
	
	public static bool isEditorTest {
		get { return Application.isEditor; }
	}

	public static string externalAssetsPath {
		get
		{
			if (state == WEBSTATE.STAGE)
			{
				return string.Empty;
			}
			else
			{
				Debug.LogError("No live path");
				return "LIVE PATH";
			}
		}
	}
	

	public static string persistentDataPath {
		get {
			switch (UnityEngine.Application.platform)
			{
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
				return "file://"+Application.dataPath;
				
			default:
				return UnityEngine.Application.persistentDataPath;
			}
		}
	}
	
	public static string streamingAssetsPath {
		get
		{
			if (
				Application.platform == RuntimePlatform.WindowsEditor ||
  			    Application.platform == RuntimePlatform.OSXEditor ||
			    Application.platform == RuntimePlatform.WindowsPlayer ||
			    Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.IPhonePlayer
			)
			{
				return "file://" + UnityEngine.Application.streamingAssetsPath;
			}
			else
			{
				return UnityEngine.Application.streamingAssetsPath;
			}
		}
	}

	public static string externalSitemapPath {
		get {
			return System.IO.Path.Combine(externalAssetsPath, SITEMAP);
		}
	}

	public static string localSitemapPath
	{
		get {
			return System.IO.Path.Combine(persistentDataPath, SITEMAP);
		}
	}

	public static string prepackagedSitemapPath
	{
		get {
			return System.IO.Path.Combine(streamingAssetsPath, SITEMAP);
		}
	}

	private const string LOCAL_PATH = "Assets/Local/";
	private const string SITEMAP = "sitemap.xml";
	
	public const float REWARD_BLUEPRINT_CHANCE_MIN = .1f;
	public const float REWARD_BLUEPRINT_CHANCE_MAX = .8f;
	
	public const float NEW_DYNAMIC_MISSION_CHANGE = .5f;
	public const float MAX_DYNAMIC_MISSIONS_PR_BUILDSLOT = .3f;
	
	public const string MICROBUILDSLOT_NAME = "microbuild";
	public const float MICROBUILDSLOT_CONNECTION_DISTANCE = 40f;
	
	#endregion

	public const int TRANSPARENTMATERIAL_RENDERQUEUE = 3000;//starts from 0 and can end at 5000, 3000 is unlit with transparency
}
