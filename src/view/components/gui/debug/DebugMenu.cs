/*
 * Builds the debug menu's buttons from a fixed label-to-command table in Awake. Each button is
 * kept by command string. A click raises DebugButtonPressed with that command, and ShowButton
 * enables or disables a button by the same key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace view.components.gui.debug
{
	public class DebugMenuEvent : EventArgs
	{
		public string SceneName { get; set; }
	}

	public class DebugMenu : MonoBehaviour
	{
		public event Action<string> DebugButtonPressed;

		[SerializeField]
		private GameObject _button;
		[SerializeField]
		private UIGrid _gridLayout;

		private Dictionary<string, string> commandMap;
		private Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();

		private void Awake()
		{
			// Each value is a command key and notification name, and it must be unique, because
			// CreateMenu adds them to a dictionary that throws on duplicates.
			commandMap = new Dictionary<string, string>
			{
				{"Add bricks","debugAddBricks"},
				{"Finish current mission", "debugCompleteCurrentMission"},
				{"Build model","debugBuildModel"},
				{"Get all islands","debugUnlockAllIslands"},
				{"Get all models","debugAwardAllModels"},
				{"Add dynamic mission","debugAddDynamicMission"},
				{"Worst case test","debugWorstCaseScenario"},
				{"Quit Game","quitGame"},
			};
			CreateMenu();
		}

		public void CreateMenu()
		{
			foreach (KeyValuePair<string, string> item in commandMap)
			{
				var button = CreateButton(item.Key, item.Value);

				buttons.Add(item.Value, button.gameObject);
			}

			_gridLayout.repositionNow = true;
		}

		public void ShowButton(string command, bool show)
		{
			// Unknown commands are ignored. Disabling keeps the button visible but unclickable.
			if (buttons.ContainsKey(command))
				buttons[command].GetComponent<UIButton>().isEnabled = show;
		}

		private UIButton CreateButton(string label, string command)
		{
			GameObject button = NGUITools.AddChild(_gridLayout.gameObject, _button);
			button.name = "button_" + command;

			button.GetComponentInChildren<UILabel>().text = label;
			UIButton buttonScript = button.GetComponentInChildren<UIButton>();

			// The lambda captures this call's command parameter, so each button reports its own
			// command.
			EventDelegate.Set(buttonScript.onClick, () => { OnDebugButtonPressed(command); });

			return buttonScript;
		}

		private void OnDebugButtonPressed(string command)
		{
			if (DebugButtonPressed != null)
			{
				DebugButtonPressed(command);
			}
		}
	}
}
