/*
 * Writes and reads the game state for the current save slot. Saving gathers the world, unlocked
 * models, brick count and achievements from their proxies into one "game" XML element and hands it
 * to a LocalStorage whose directory is "GameState/" plus the slot id. Loading first moves any save
 * still held in PlayerPrefs into that storage. It then feeds the document back to the proxies,
 * swapping retired model ids on the way, and can request a scene change to the current island. The
 * slot comes from SavegameSlotsProxy, which must be registered and hold a current slot before any
 * save or load.
 */
using model.parsers;
using model.vo;
using model.vo.legomodel;
using model.vo.state;
using PureMVC.Patterns;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
namespace model
{
        public class SaveLoadProxy : Proxy
        {
                public new const string NAME = "SaveLoadProxy";
                private LocalStorage _localStorage;
                /// <summary>
                /// Maps retired model ids to the ids that replace them; it is applied both to the
                /// unlocked list and to models placed in build slots.
                /// </summary>
                private Dictionary<string, string> deprecatedModelsReplacement;

                public SaveLoadProxy() : base(NAME)
                {
                        this.deprecatedModelsReplacement = new Dictionary<string, string> { { "31026_BikeShopCafe", "31012_Factory" }, { "31026_FlowerShop", "31012_FamilyHouse" }, { "31026_RepairShop", "31012_Villa" } };
                        this._localStorage = new LocalStorage();
                        this._localStorage.Init(string.Empty, "GameState", string.Empty);
                }

                public void Save()
                {
                        Debug.Log("[SaveLoadProxy] > Saving game...");
                        Save(false);
                }

                private void Save(bool newGame)
                {
                        // The state is serialized fresh from the proxies on each call, so the save
                        // reflects them at this moment.
                        XElement game = SerializeGameStateToXML();
                        SaveLocalGame(game);

                        if(newGame)
                        {
                        }
                }

                private XElement SerializeGameStateToXML()
                {
                        XElement game = new XElement("game");

                        // ToFileTime stores the moment as a Windows file time number in UTC.
                        game.SetAttributeValue("savedAt", System.DateTime.Now.ToFileTime());

                        XElement worldElement = new XElement("world");
                        worldElement.Add(WorldStateParser.GetXmlDocument(Facade.RetrieveProxy<WorldProxy>().GetWorldState()));
                        game.Add(worldElement);

                        XElement playerElement = new XElement("player");
                        // Separator joins the ids into one attribute value, and LoadGame splits it
                        // back with Separator.AsList.
                        playerElement.SetAttributeValue("unlocked-models", Separator.Separate(Facade.RetrieveProxy<PlayerProxy>().GetUnlockedModelIds()));
                        game.Add(playerElement);

                        XElement economyElement = new XElement("economy");
                        economyElement.SetAttributeValue("bricks", Facade.RetrieveProxy<EconomyProxy>().currentBricks);
                        game.Add(economyElement);

                        // The element is appended as returned, with no wrapper; LoadGame looks it
                        // up as the root child named "achivements", so it must carry that name to
                        // be restored.
                        XElement achivementsElements = Facade.RetrieveProxy<AchivementProxy>().GetState();
                        game.Add(achivementsElements);

                        return game;
                }

                private void SaveLocalGame(XElement game)
                {
                        // Storage is pointed at the current slot's directory before writing, so
                        // that each slot keeps its own file.
                        SetLocalStoragePath();
                        this._localStorage.SavedState = new XDocument(game);
                        this._localStorage.Save();
                }

                public void Load(bool loadScene = true)
                {
                        Debug.Log("[SaveLoadProxy] > Loading local game");
                        XDocument savegame = LoadLocalGame();

                        // The `is` test is false for null, so when nothing is stored the current
                        // in-memory state is serialized and loaded instead, which still triggers
                        // the scene change.
                        if (savegame is XDocument == false)
                        {
                                savegame = new XDocument(SerializeGameStateToXML());
                        }

                        LoadGame(savegame, loadScene);
                }

                /// <summary>
                /// This deletes under the same "GameState/" prefix that SetLocalStoragePath builds,
                /// so slotId is the bare slot id.
                /// </summary>
                public void RemoveSavedGame(string slotId)
                {
                        this._localStorage.DeleteFile("GameState/" + slotId);
                }

                public List<string> GetExistingSlotIds()
                {
                        // SavegameSlotsProxy uses these directory names to tell slots that have
                        // been saved from fresh ones.
                        return this._localStorage.GetDirectories("GameState/");
                }

                private void LoadGame(XDocument savegame, bool loadScene = true)
                {
                        if (savegame is XDocument)
                        {
                                // The replacement runs on the whole XML text, so every "BiPlane"
                                // in element names, attributes and values becomes "Biplane" before
                                // anything is read.
                                XDocument renamedSavegame = XDocument.Parse(savegame.ToString().Replace("BiPlane", "Biplane"));
                                XElement root = renamedSavegame.Root;
                                XElement playerElement = root.Element("player");
                                string modelsIdsString = playerElement.AttributeValueOrDefault("unlocked-models");
                                // When the value is empty, the PlayerProxy list is left as it was.
                                if (modelsIdsString != string.Empty)
                                {
                                        List<string> modelsIds = Separator.AsList(modelsIdsString);
                                        // Retired ids are swapped first, so the SKU expansion on
                                        // the next line also covers the replacement models.
                                        CheckForDeprecatedModels(modelsIds);
                                        AddRemainingModelsInSKU(modelsIds);
                                        Facade.RetrieveProxy<PlayerProxy>().SetAllowedModelIds(modelsIds);
                                }

                                XElement economyElement = root.Element("economy");
                                // int.Parse throws FormatException when the value is not an
                                // integer, including an empty string.
                                int bricks = int.Parse(economyElement.AttributeValueOrDefault("bricks"));
                                Facade.RetrieveProxy<EconomyProxy>().SetBricks(bricks);

                                XElement worldElement = root.Element("world");

                                WorldState worldstate = WorldStateParser.GetWorldState(worldElement);
                                // Build slot ids get the same replacements as the unlocked list,
                                // so placed models and unlocked ids use the same names.
                                CheckWorldForDeprecatedModels(worldstate);

                                XElement achivementsElement = root.Element("achivements");
                                Facade.RetrieveProxy<WorldProxy>().SetState(worldstate);
                                Facade.RetrieveProxy<AchivementProxy>().SetState(achivementsElement);

                                if (loadScene)
                                {
                                        ChangeSceneVO changeSceneVO = new ChangeSceneVO();
                                        // This is read only after the loaded world state has been
                                        // passed to WorldProxy.
                                        changeSceneVO.SceneId = Facade.RetrieveProxy<WorldProxy>().currentIslandId;
                                        SendNotification("changeScene", changeSceneVO);
                                }
                        }
                }

                /// <summary>
                /// Completes SKU sets: for each owned model, every other model sharing its SKU is
                /// added unless it is a microbuild. For example, owned ["A"] with SKU models A, B
                /// and microbuild C gives ["A", "B"]. Ids added here are not expanded in turn.
                /// </summary>
                private void AddRemainingModelsInSKU(List<string> modelsIds)
                {
                        LegoModelProxy legoModelProxy = Facade.RetrieveProxy<LegoModelProxy>();
                        WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>();
                        // The ids are collected separately because adding to modelsIds inside the
                        // foreach over it would throw InvalidOperationException.
                        List<string> idsToUnlock = new List<string>();
                        foreach (string modelId in modelsIds)
                        {
                                List<ModelGameData> skuModels = worldProxy.GetSKUByModelId(modelId).Where(m => m.id != modelId).ToList();
                                foreach (ModelGameData modelGameData in skuModels)
                                {
                                        if (modelGameData.category != ModelEnum.CATEGORY.MICROBUILD)
                                        {
                                                idsToUnlock.Add(modelGameData.id);
                                        }
                                }
                        }

                        foreach (string modelId in idsToUnlock)
                        {
                                // This skips ids already held and ids reached through more than
                                // one owned model, so no duplicates enter.
                                if (!modelsIds.Contains(modelId))
                                {
                                        modelsIds.Add(modelId);
                                }
                        }
                }

                private XDocument LoadLocalGame()
                {
                        SetLocalStoragePath();
                        // A save still in PlayerPrefs takes precedence over the slot file: it is
                        // written into the current slot and returned.
                        XDocument savedGame = CheckForDeprecatedGameState();
                        if (savedGame is XDocument)
                        {
                                this._localStorage.SavedState = savedGame;
                                this._localStorage.Save();
                                return this._localStorage.SavedState;
                        }
                        else
                        {
                                // Whatever Load leaves in SavedState is returned; the callers test
                                // it with `is XDocument`, which also rejects null.
                                this._localStorage.Load();
                                return this._localStorage.SavedState;
                        }
                }

                private XDocument CheckForDeprecatedGameState()
                {
                        Debug.Log("[SaveLoadProxy] > Checking for deprecated state...");
                        // An empty string, the default here, means no such save exists.
                        string deprecateDSaveGame = PlayerPrefs.GetString("savegame", string.Empty);
                        Debug.Log("[SaveLoadProxy] > Deprecated state is: " + deprecateDSaveGame);
                        if (deprecateDSaveGame != string.Empty)
                        {
                                Debug.Log("[SaveLoadProxy] > Save game exists in PlayerPrefs, I'll copy");
                                // The key is deleted before returning, so the PlayerPrefs save is
                                // moved into slot storage at most once.
                                PlayerPrefs.DeleteKey("savegame");
                                return XDocument.Parse(deprecateDSaveGame);
                        }
                        return null;
                }

                #region deprecated models
                /// <summary>
                /// For example, ["31026_FlowerShop", "31012_FamilyHouse"] becomes
                /// ["31012_FamilyHouse"], and ["31026_RepairShop"] becomes ["31012_Villa"]. Remove
                /// drops only the first occurrence of a retired id.
                /// </summary>
                private void CheckForDeprecatedModels(List<string> modelsIds)
                {
                        foreach (KeyValuePair<string, string> entry in deprecatedModelsReplacement)
                        {
                                if (modelsIds.Contains(entry.Key))
                                {
                                        modelsIds.Remove(entry.Key);
                                        if (!modelsIds.Contains(entry.Value))
                                        {
                                                modelsIds.Add(entry.Value);
                                        }
                                }
                        }
                }

                private void CheckWorldForDeprecatedModels(WorldState worldstate)
                {
                        for (int i = 0, iMax = worldstate.islandStates.Count; i < iMax; ++i)
                        {
                                IslandState islandState = worldstate.islandStates[i];
                                List<BuildslotState> buildslotStates = islandState.buildSlotStates;
                                for (int j = 0, jMax = buildslotStates.Count; j < jMax; ++j)
                                {
                                        if (deprecatedModelsReplacement.ContainsKey(buildslotStates[j].modelId))
                                        {
                                                // The build slot state is rewritten in place, before
                                                // LoadGame hands it to WorldProxy.
                                                buildslotStates[j].modelId = deprecatedModelsReplacement[buildslotStates[j].modelId];
                                        }
                                }
                        }
                }
                #endregion

                private void SetLocalStoragePath()
                {
                        // A null current slot makes the next line throw NullReferenceException.
                        SavegameSlot currentSlot = GetSlot();
                        this._localStorage.PersistantDirectory = "GameState/" + currentSlot.Id;
                }

                private SavegameSlot GetSlot()
                {
                        return Facade.RetrieveProxy<SavegameSlotsProxy>().CurrentSlot;
                }
        }
}
