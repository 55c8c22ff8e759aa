/*
 * Converts a WorldState to a compact XML tree and back, using the short element and attribute
 * codes held in the constants. GetXmlDocument writes a ws element with one child per island. Each
 * island element holds six containers in a fixed order: missions (each with nested rewards and
 * goals), build slots, obstacles, decorations, exits and microbuilds. GetWorldState reads that
 * tree back into fresh lists. Reading is lenient: many missing attributes fall back to defaults
 * passed to the AttributeValueOrDefault and AttributeValueAsBoolean helpers, and some fields are
 * derived from other fields when they are absent.
 */
namespace model.parsers
{
    using global::model.vo.state;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using UnityEngine;

    public class WorldStateParser
    {
        /// <summary>
        /// Short codes keep saves small. A code can repeat across kinds: "b" names both build slot
        /// elements and the reward brick-amount attribute, and they never collide because reading
        /// looks up elements only. Note that "id" is the isDynamic attribute, while ids are stored
        /// under "i".
        /// </summary>
        private const string worldState = "ws";
        private const string currentIsland = "ci";
        private const string island = "is";
        private const string id = "i";
        private const string locked = "l";
        private const string bought = "bt";
        private const string lastVisit = "lv";
        private const string numVisits = "nv";
        private const string missions = "ms";
        private const string mission = "m";
        private const string isCompleted = "ic";
        private const string isDynamic = "id";
        private const string rewards = "rs";
        private const string reward = "re";
        private const string hasBeenAwarded = "h";
        private const string brickAmount = "b";
        private const string modelId = "mi";
        private const string type = "t";
        private const string rewardTargetBuildSlot = "rts";
        private const string rewardTargetObstacle = "rto";
        private const string goals = "gs";
        private const string goal = "g";
        private const string microbuildRequired = "mbr";
        private const string modelRequired = "mr";
        private const string obstacleId = "oi";
        private const string slotId = "si";
        private const string buildslots = "bs";
        private const string buildslot = "b";
        private const string brokenModules = "bm";
        /// <summary>
        /// Build slots, obstacles, decorations and exits store their lock flag under "il", whereas
        /// islands use "l".
        /// </summary>
        private const string isLocked = "il";
        private const string wasLocked = "wl";
        private const string isBought = "ibt";
        private const string lastYieldReset = "ly";

        private const string obstacles = "os";
        private const string obstacle = "o";
        private const string isCleared = "c";
        private const string position = "p";

        private const string decorations = "ds";
        private const string decoration = "d";

        private const string exits = "es";
        private const string exit = "e";

        private const string microbuilds = "mcbs";
        private const string microbuild = "mcb";
        private const string connectedBuildSlotIds = "co";
        private const string rotation = "r";

        /// <summary>
        /// Every member is static; an instance carries no state.
        /// </summary>
        public WorldStateParser()
        {
        }

        /// <summary>
        /// Builds the tree from the outside in and returns the ws element itself, not a wrapper.
        /// GetWorldState looks for ws as a child, so this result must be placed inside a parent
        /// before it is read back.
        /// </summary>
        public static XElement GetXmlDocument(WorldState worldstate)
        {
            XElement worldNode = new XElement(worldState);

            // An empty current island is saved as "HomeIsland". A null value is not equal to
            // string.Empty, and SetAttributeValue with a null value writes no attribute.
            worldNode.SetAttributeValue(currentIsland, worldstate.currentIsland != string.Empty ? worldstate.currentIsland : "HomeIsland");

            foreach (IslandState islandState in worldstate.islandStates)
            {
                XElement island = new XElement(WorldStateParser.island);
                worldNode.Add(island);

                island.SetAttributeValue(id, islandState.id);
                island.SetAttributeValue(WorldStateParser.locked, islandState.isLocked);
                island.SetAttributeValue(bought, islandState.isBought);
                // Stored as raw ticks, so the DateTimeKind is dropped and reads back as
                // Unspecified.
                island.SetAttributeValue(lastVisit, islandState.lastVisit.Ticks);
                island.SetAttributeValue(numVisits, islandState.numVisits);

                XElement islandMissions = new XElement(WorldStateParser.missions);
                island.Add(islandMissions);

                // Each mission element carries its id, completion and dynamic flags, then a
                // rewards container followed by a goals container.
                foreach (MissionState missionState in islandState.missionStates)
                {
                    XElement mission = new XElement(WorldStateParser.mission);
                    mission.SetAttributeValue(WorldStateParser.id, missionState.id);
                    mission.SetAttributeValue(isCompleted, missionState.isCompleted);
                    mission.SetAttributeValue(isDynamic, missionState.isDynamic);

                    XElement missionRewards = new XElement(rewards);
                    mission.Add(missionRewards);

                    foreach (RewardState rewardState in missionState.rewardStates)
                    {
                        // The XAttribute constructor rejects null, so every value passed here must
                        // be non-null. The model id sequence is joined into one string by
                        // Separator.Separate.
                        XElement reward = new XElement(WorldStateParser.reward,
                            new XAttribute(hasBeenAwarded, rewardState.hasBeenAwarded),
                            new XAttribute(brickAmount, rewardState.brickAmount),
                            new XAttribute(modelId, Separator.Separate(rewardState.modelId.ToList())),
                            new XAttribute(WorldStateParser.type, rewardState.type.ToString())
                        );
                        // The SKU id is written only for SKU rewards; reading supplies an empty
                        // string for the others.
                        if (rewardState.type == RewardEnum.REWARDTYPE.SKU)
                        {
                            reward.Add(new XAttribute("sku-id", rewardState.skuId));
                        }

                        // Optional targets are left out when null, and the reader passes null as
                        // their default, so a null target comes back as null.
                        if (rewardState.rewardTargetBuildSlot != null)
                        {
                            reward.Add(new XAttribute(rewardTargetBuildSlot, rewardState.rewardTargetBuildSlot));
                        }

                        if (rewardState.rewardTargetObstacle != null)
                        {
                            reward.Add(new XAttribute(rewardTargetObstacle, rewardState.rewardTargetObstacle));
                        }

                        missionRewards.Add(reward);
                    }

                    // Unlike the other containers, the goals element is attached to its mission
                    // after it is filled; the resulting tree is the same. Each goal value goes
                    // through the XAttribute constructor, so none of them may be null.
                    XElement goals = new XElement(WorldStateParser.goals);
                    foreach (GoalState goalState in missionState.goalStates)
                    {
                        XElement goal = new XElement(WorldStateParser.goal,
                            new XAttribute(microbuildRequired, goalState.microbuildRequired),
                            new XAttribute(modelRequired, goalState.modelRequired),
                            new XAttribute(obstacleId, goalState.obstacleId),
                            new XAttribute(slotId, goalState.slotId),
                            new XAttribute("celebration-id", goalState.celebrationId),
                            new XAttribute("rebuild", goalState.rebuild),
                            new XAttribute("rebuild-sku", goalState.rebuildSKU),
                            new XAttribute(WorldStateParser.type, goalState.type.ToString())
                        );
                        goals.Add(goal);
                    }

                    mission.Add(goals);
                    islandMissions.Add(mission);
                }

                XElement buildslots = new XElement(WorldStateParser.buildslots);
                island.Add(buildslots);

                foreach (BuildslotState buildSlotState in islandState.buildSlotStates)
                {
                    XElement buildslot = new XElement(WorldStateParser.buildslot);
                    buildslot.SetAttributeValue(id, buildSlotState.id);
                    buildslot.SetAttributeValue(brokenModules, buildSlotState.brokenModules);
                    buildslot.SetAttributeValue(isLocked, buildSlotState.isLocked);
                    buildslot.SetAttributeValue(wasLocked, buildSlotState.wasLocked);
                    // ToBinary keeps the DateTimeKind, unlike the ticks stored for lastVisit.
                    buildslot.SetAttributeValue(lastYieldReset, buildSlotState.lastYieldReset.ToBinary());
                    buildslot.SetAttributeValue(modelId, buildSlotState.modelId);

                    buildslots.Add(buildslot);
                }

                // Obstacles save their position as one separated string, which the reader turns
                // back into a Vector3.
                XElement obstacles = new XElement(WorldStateParser.obstacles);
                island.Add(obstacles);

                foreach (ObstacleState obstacleState in islandState.obstacleStates)
                {
                    XElement obstacle = new XElement(WorldStateParser.obstacle);
                    obstacle.SetAttributeValue(id, obstacleState.id);
                    obstacle.SetAttributeValue(isCleared, obstacleState.isCleared);
                    obstacle.SetAttributeValue(isLocked, obstacleState.isLocked);
                    obstacle.SetAttributeValue(isDynamic, obstacleState.isDynamic);
                    obstacle.SetAttributeValue(modelId, obstacleState.modelId);
                    obstacle.SetAttributeValue(modelRequired, obstacleState.modelRequired);
                    obstacle.SetAttributeValue(WorldStateParser.position, Separator.Separate(obstacleState.position));
                    
                    obstacles.Add(obstacle);
                }

                XElement decorations = new XElement(WorldStateParser.decorations);
                island.Add(decorations);

                foreach (DecorationState decorationState in islandState.decorationStates)
                {
                    XElement decoration = new XElement(WorldStateParser.decoration);
                    decoration.SetAttributeValue(id, decorationState.id);
                    decoration.SetAttributeValue(isLocked, decorationState.isLocked);

                    decorations.Add(decoration);
                }

                XElement exits = new XElement(WorldStateParser.exits);
                island.Add(exits);

                // Exits keep a bought flag apart from their lock flag.
                foreach (ExitState exitState in islandState.exitStates)
                {
                    XElement exit = new XElement(WorldStateParser.exit);
                    exit.SetAttributeValue(id, exitState.id);
                    exit.SetAttributeValue(isLocked, exitState.isLocked);
                    exit.SetAttributeValue(isBought, exitState.isBought);

                    exits.Add(exit);
                }

                XElement microbuilds = new XElement(WorldStateParser.microbuilds);
                island.Add(microbuilds);

                foreach (MicrobuildState microbuildState in islandState.microBuildStates)
                {
                    XElement microbuild = new XElement(WorldStateParser.microbuild);
                    microbuild.SetAttributeValue(id, microbuildState.id);
                    // A null connection list is written as an empty attribute rather than left
                    // out.
                    microbuild.SetAttributeValue(connectedBuildSlotIds, microbuildState.connectedBuildSlotIds != null ? Separator.Separate(microbuildState.connectedBuildSlotIds) : string.Empty);
                    microbuild.SetAttributeValue(modelId, microbuildState.modelId);
                    // Position and rotation are flattened to separated component strings, the same
                    // form as the reader's "0,0,0" and "0,0,0,1" defaults.
                    microbuild.SetAttributeValue(position, Separator.Separate(microbuildState.position));
                    microbuild.SetAttributeValue(rotation, Separator.Separate(microbuildState.rotation));

                    microbuilds.Add(microbuild);
                }
            }

            return worldNode;
        }

        /// <summary>
        /// Reverses GetXmlDocument. The node passed in must be the parent of the ws element,
        /// because Element returns null when that child is absent. Every collection is a new list,
        /// which stays empty when the XML has no matching elements, so callers never see null
        /// lists.
        /// </summary>
        public static WorldState GetWorldState(XElement worldNode)
        {
            WorldState worldState = new WorldState();
            worldState.islandStates = new List<IslandState>();
            XElement world = worldNode.Element(WorldStateParser.worldState);
            worldState.currentIsland = world.AttributeValueOrDefault(currentIsland);

            // Every child of ws is read as an island, whatever its element name.
            foreach (XElement island in world.Elements())
            {
                IslandState islandState = new IslandState();
                worldState.islandStates.Add(islandState);
                islandState.id = island.AttributeValueOrDefault(WorldStateParser.id);
                // A missing lock flag means locked.
                islandState.isLocked = island.AttributeValueAsBoolean(WorldStateParser.locked, true);

                // An absent bought flag is derived from the lock. For example, l="false" with no
                // bt gives isBought true, while a locked island reads as not bought.
                if (island.Attribute(bought) == null)
                {
                    islandState.isBought = !islandState.isLocked;
                }
                else
                {
                    islandState.isBought = island.AttributeValueAsBoolean(bought, false);
                }

                // Rebuilds the date from the stored ticks; its Kind comes back as Unspecified.
                islandState.lastVisit = new System.DateTime(long.Parse(island.AttributeValueOrDefault(lastVisit)));
				islandState.numVisits = int.Parse(island.AttributeValueOrDefault(numVisits, "0"));

                islandState.missionStates = new List<MissionState>();

                // Descendants searches the whole island subtree, so missions are found at any
                // depth, not only inside the ms container. Rewards, goals and the later
                // collections are found the same way.
                foreach (XElement mission in island.Descendants(WorldStateParser.mission))
                {
                    MissionState missionState = new MissionState();
                    missionState.id = mission.AttributeValueOrDefault(WorldStateParser.id);
                    // These flags, like the goal fields below, are read without an explicit
                    // default.
                    missionState.isCompleted = mission.AttributeValueAsBoolean(isCompleted);
                    missionState.isDynamic = mission.AttributeValueAsBoolean(isDynamic);
                    missionState.rewardStates = new List<RewardState>();

                    foreach (XElement reward in mission.Descendants(WorldStateParser.reward))
                    {
                        RewardState rewardState = new RewardState();
                        // A reward without the awarded flag counts as already awarded.
                        rewardState.hasBeenAwarded = reward.AttributeValueAsBoolean(hasBeenAwarded, true);
                        rewardState.brickAmount = int.Parse(reward.AttributeValueOrDefault(brickAmount, "0"));
                        // The joined string written by Separator.Separate is split back with
                        // Separator.AsStringArray.
                        rewardState.modelId = Separator.AsStringArray(reward.AttributeValueOrDefault(modelId));
                        // The type is stored as its enum name via ToString and parsed back by
                        // RewardEnum.ParseRewardType.
                        rewardState.type = RewardEnum.ParseRewardType(reward.AttributeValueOrDefault(type));
                        rewardState.rewardTargetObstacle = reward.AttributeValueOrDefault(rewardTargetObstacle, null);
                        rewardState.rewardTargetBuildSlot = reward.AttributeValueOrDefault(rewardTargetBuildSlot, null);
                        rewardState.skuId = reward.AttributeValueOrDefault("sku-id", string.Empty);

                        missionState.rewardStates.Add(rewardState);
                    }

                    missionState.goalStates = new List<GoalState>();
                    foreach (XElement goal in mission.Descendants(WorldStateParser.goal))
                    {
                        GoalState goalState = new GoalState();
                        // Goal attributes are read without explicit defaults; each one must be
                        // present for its value to survive the round trip.
                        goalState.microbuildRequired = goal.AttributeValueOrDefault(microbuildRequired);
                        goalState.modelRequired = goal.AttributeValueOrDefault(modelRequired);
                        goalState.obstacleId = goal.AttributeValueOrDefault(obstacleId);
                        goalState.celebrationId = goal.AttributeValueOrDefault("celebration-id");
                        goalState.slotId = goal.AttributeValueOrDefault(slotId);
                        // Goal types also round-trip through ToString and GoalEnum.ParseGoalType.
                        goalState.type = GoalEnum.ParseGoalType(goal.AttributeValueOrDefault(WorldStateParser.type));

                        goalState.rebuild = goal.AttributeValueOrDefault("rebuild");
                        goalState.rebuildSKU = goal.AttributeValueOrDefault("rebuild-sku");

                        missionState.goalStates.Add(goalState);
                    }

                    islandState.missionStates.Add(missionState);
                }

                islandState.buildSlotStates = new List<BuildslotState>();
                foreach (XElement buildslot in island.Descendants(WorldStateParser.buildslot))
                {
                    BuildslotState buildSlotState = new BuildslotState();
                    buildSlotState.id = buildslot.AttributeValueOrDefault(WorldStateParser.id);
                    // A missing broken-module count reads as zero.
                    buildSlotState.brokenModules = int.Parse(buildslot.AttributeValueOrDefault(brokenModules, "0"));
                    buildSlotState.isLocked = buildslot.AttributeValueAsBoolean(isLocked);
                    // A missing wasLocked copies isLocked, so an element with il="true" and no wl
                    // gives wasLocked true.
                    buildSlotState.wasLocked = buildslot.AttributeValueAsBoolean(wasLocked, buildSlotState.isLocked);
                    // A missing reset time reads as "0", and DateTime.FromBinary(0) is
                    // DateTime.MinValue.
                    buildSlotState.lastYieldReset = System.DateTime.FromBinary(long.Parse(buildslot.AttributeValueOrDefault(lastYieldReset,"0")));
                    buildSlotState.modelId = buildslot.AttributeValueOrDefault(modelId);
                    islandState.buildSlotStates.Add(buildSlotState);
                }

                islandState.obstacleStates = new List<ObstacleState>();
                foreach (XElement obstacleElement in island.Descendants(WorldStateParser.obstacle))
                {
                    ObstacleState obstacleState = new ObstacleState();
                    obstacleState.id = obstacleElement.AttributeValueOrDefault(WorldStateParser.id);
                    obstacleState.isCleared = obstacleElement.AttributeValueAsBoolean(WorldStateParser.isCleared);
                    obstacleState.isLocked = obstacleElement.AttributeValueAsBoolean(isLocked);
                    obstacleState.isDynamic = obstacleElement.AttributeValueAsBoolean(isDynamic);
                    obstacleState.modelId = obstacleElement.AttributeValueOrDefault(modelId);
                    obstacleState.modelRequired = obstacleElement.AttributeValueOrDefault(modelRequired);
                    // Obstacle positions get no explicit default, unlike the microbuild positions
                    // below.
                    obstacleState.position = Separator.AsVector3(obstacleElement.AttributeValueOrDefault(position));

                    islandState.obstacleStates.Add(obstacleState);
                }

                islandState.decorationStates = new List<DecorationState>();
                // Decorations carry only an id and a lock flag.
                foreach (XElement decorationElement in island.Descendants(decoration))
                {
                    DecorationState decorationState = new DecorationState();
                    decorationState.id = decorationElement.AttributeValueOrDefault(WorldStateParser.id);
                    decorationState.isLocked = decorationElement.AttributeValueAsBoolean(isLocked);

                    islandState.decorationStates.Add(decorationState);
                }

                islandState.exitStates = new List<ExitState>();
                foreach (XElement exitElement in island.Descendants(WorldStateParser.exit))
                {
                    ExitState exitState = new ExitState();
                    exitState.id = exitElement.AttributeValueOrDefault(WorldStateParser.id);
                    exitState.isLocked = exitElement.AttributeValueAsBoolean(isLocked);
                    exitState.isBought = exitElement.AttributeValueAsBoolean(isBought);

                    islandState.exitStates.Add(exitState);
                }

                islandState.microBuildStates = new List<MicrobuildState>();
                foreach (XElement microbuildElement in island.Descendants(WorldStateParser.microbuild))
                {
                    MicrobuildState microbuildState = new MicrobuildState();
                    microbuildState.id = microbuildElement.AttributeValueOrDefault(WorldStateParser.id);
                    // The empty string written for a null list is passed to Separator.AsList
                    // unchanged.
                    microbuildState.connectedBuildSlotIds = Separator.AsList(microbuildElement.AttributeValueOrDefault(connectedBuildSlotIds));
                    microbuildState.modelId = microbuildElement.AttributeValueOrDefault(modelId);
                    // A missing position reads as the origin.
                    microbuildState.position = Separator.AsVector3(microbuildElement.AttributeValueOrDefault(position,"0,0,0"));
                    // A missing rotation is the identity rotation.
                    microbuildState.rotation = Separator.AsQuaternion(microbuildElement.AttributeValueOrDefault(rotation, "0,0,0,1"));

                    islandState.microBuildStates.Add(microbuildState);
                }
            }
            return worldState;
        }
    }
}
