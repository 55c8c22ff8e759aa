/*
 * Holds the ids of the models the player has unlocked and answers ownership questions against that
 * list. The list is shared by reference: the getter hands out the live list, and the setter adopts
 * the caller's list as it is. SaveLoadProxy uses this pair to read and replace the whole list.
 * Only AwardModel announces a change, by sending a "player_update" notification that carries the
 * list, so bulk replacement is silent. SKU checks join the ids with the game data held by the
 * model proxy.
 */
using model.vo;
using model.vo.legomodel;
using PureMVC.Patterns;
using System.Collections.Generic;
namespace model
{
        public class PlayerProxy : Proxy
        {
                public new const string NAME = "PlayerProxy";

                /// <summary>
                /// AwardModel keeps this free of duplicates, but a list passed to
                /// SetAllowedModelIds is taken unchecked.
                /// </summary>
                private List<string> unlockedModels = new List<string>();

                public PlayerProxy()
                        : base(NAME)
                {

                }

                public List<string> GetUnlockedModelIds()
                {
                        return this.unlockedModels;
                }

                public void SetAllowedModelIds(List<string> allowed)
                {
                        this.unlockedModels = allowed;
                }

                public void AwardModel(string id)
                {
                        // Empty ids and ids already held are ignored, and in that case no
                        // notification goes out.
                        if (!this.unlockedModels.Contains(id) && id != string.Empty)
                        {
                                this.unlockedModels.Add(id);
                                SendUpdateNotification();
                        }
                }

                public bool HasModel(string id)
                {
                        return this.unlockedModels.Contains(id);
                }

                public bool HasSKU(string skuId)
                {
                        LegoModelProxy legoModelProxy = Facade.RetrieveProxy<LegoModelProxy>();
                        Dictionary<string, ModelGameData> allLegoModelGameData = legoModelProxy.GetAllLegoModelGameData();
                        foreach (string modelId in unlockedModels)
                        {
                                // The indexer throws KeyNotFoundException if an unlocked id has no
                                // entry in the game data.
                                ModelGameData modelGameData = allLegoModelGameData[modelId];
                                if (modelGameData.sku == skuId)
                                {
                                        return true;
                                }
                        }
                        return false;
                }
                private void SendUpdateNotification()
                {
                        PlayerVO playerVO = new PlayerVO();

                        playerVO.allowedModels = this.GetUnlockedModelIds();

                        base.SendNotification("player_update", playerVO);
                }
        }
}
