using System.Collections.Generic;
using PureMVC.Interfaces;
using UnityEngine;
using model;
using model.vo;
using model.vo.legomodel;
using view.components.build;

namespace view
{
	/// <summary>
	/// Mediator of the ModelBuilder scene: builds the model chosen on the island, feeds it input,
	/// reports the build progress and, on continue, hands the finished build back to the game.
	/// </summary>
	public class ModelBuilderMediator : StandardMediator
	{
		public new const string NAME = "ModelBuilderMediator";

		private BuildStateProxy buildStateProxy;
		private int lastPlacedCorrect = -1;
		// Input and the debug build wait for the model to be laid out.
		private bool isBuilt;
		private bool buildComplete;

		public ModelBuilderMediator(object viewComponent) : base(NAME, viewComponent)
		{
		}

		public override void OnRegister()
		{
			base.OnRegister();
			buildStateProxy = Facade.RetrieveProxy<BuildStateProxy>();
			GetModelBuilder().OnBuildComplete += ModelBuilder_OnBuildComplete;
		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> interests = new List<string>();
			interests.Add("onSceneChanged");
			interests.Add("onSceneLoadComplete");
			interests.Add("input");
			interests.Add("guiEvent");
			interests.Add("deviceBack");
			interests.Add("debugBuildModel");
			return interests;
		}

		public override void HandleNotification(INotification note)
		{
			switch (note.Name)
			{
				case "onSceneChanged":
					GetModelBuilder().InitializeScene();
					break;

				case "onSceneLoadComplete":
					// A fresh VO: one built before the bricks finished loading has no bricks.
					LegoModelVO model = Facade.RetrieveProxy<LegoModelProxy>().GetLegoModelVO(buildStateProxy.currentModelId, true);
					GetModelBuilder().Build(model, buildStateProxy.repairCount);
					isBuilt = true;
					SendBuildModeEvent();
					break;

				case "input":
					if (isBuilt)
					{
						GetModelBuilder().HandleInput(note.Body as InputVO);
						// A piece is placed while its drop is handled.
						SendBuildModeEvent();
					}
					break;

				case "guiEvent":
					GuiVO guiVO = note.Body as GuiVO;
					switch (guiVO.type)
					{
						case GuiVO.GUI_TYPE.CONTINUE:
							// Only once per build, and only a finished one.
							if (buildComplete)
							{
								buildComplete = false;
								SendNotification("modelBuilderOnModelBuildCompleted");
							}
							break;
						case GuiVO.GUI_TYPE.BACK:
							LeaveWithoutBuilding();
							break;
					}
					break;

				case "deviceBack":
					LeaveWithoutBuilding();
					break;

				case "debugBuildModel":
					if (isBuilt)
					{
						GetModelBuilder().DebugFinishBuild();
						SendBuildModeEvent();
					}
					break;
			}
		}

		private void ModelBuilder_OnBuildComplete()
		{
			buildComplete = true;
		}

		/// <summary>
		/// Tells the GUI how many modules are placed, whenever that number changes.
		/// </summary>
		private void SendBuildModeEvent()
		{
			ModelBuilder modelBuilder = GetModelBuilder();
			int placedCorrect = modelBuilder.GetNumGroupsPlacedCorrect();
			if (placedCorrect == lastPlacedCorrect)
			{
				return;
			}
			lastPlacedCorrect = placedCorrect;

			BuildModeVO buildModeVO = new BuildModeVO();
			buildModeVO.modulesTotal = modelBuilder.GetNumTotalGroups();
			buildModeVO.modulesPlacedCorrect = placedCorrect;
			SendNotification("buildModeEvent", buildModeVO);
		}

		/// <summary>
		/// Back to the island the build was started from; nothing is built.
		/// </summary>
		private void LeaveWithoutBuilding()
		{
			ChangeSceneVO changeSceneVO = new ChangeSceneVO();
			changeSceneVO.SceneId = Facade.RetrieveProxy<WorldProxy>().currentIslandId;
			SendNotification("changeScene", changeSceneVO);
		}

		private ModelBuilder GetModelBuilder()
		{
			return (ViewComponent as GameObject).GetComponent<ModelBuilder>();
		}

		public override void OnRemove()
		{
			GetModelBuilder().OnBuildComplete -= ModelBuilder_OnBuildComplete;
			base.OnRemove();
		}
	}
}
