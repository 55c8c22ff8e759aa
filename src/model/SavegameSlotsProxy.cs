/*
 * Keeps the list of save slots defined in a bundled XML resource and tracks which one is current.
 * On construction it loads the slot definitions. It then gives each slot a state based on
 * PlayerPrefs and on the save directories that SaveLoadProxy reports, and makes the active slot
 * current. Setting the current slot deactivates the previous one and stores the new id under the
 * "currentUser" PlayerPrefs key. SaveLoadProxy reads CurrentSlot to choose where to save and load.
 */
using System.Collections.Generic;
using PureMVC.Patterns;
using System.Xml.Linq;
using UnityEngine;
namespace model
{
        public class SavegameSlotsProxy : Proxy
        {
                public new const string NAME = "SavegameSlotsProxy";
                private List<SavegameSlot> _userSlots = new List<SavegameSlot>();
                private Dictionary<string, SavegameSlot.SavegameState> _userSlotStatesDictionary = new Dictionary<string, SavegameSlot.SavegameState>();
                private SaveLoadProxy saveLoadProxy;
                private SavegameSlot currentSlot;

                public SavegameSlotsProxy()
			: base (NAME)
                {
                	// SaveLoadProxy must already be registered, because GetSlotStates asks it for
                	// the existing slot directories during construction.
                	saveLoadProxy = Facade.RetrieveProxy<SaveLoadProxy>();
				LoadUserDefinitions();
			}

                public SavegameSlot CurrentSlot
                {
                        set
                        {
				    if(currentSlot!=null)
                                {
                                        currentSlot.State = SavegameSlot.SavegameState.Inactive;
                                }
                                currentSlot = value;
                                // Assigning null throws NullReferenceException here.
                                currentSlot.State = SavegameSlot.SavegameState.Active;
                                // The id is persisted right away, so the next launch takes the
                                // returning-player branch of GetSlotStates.
                                SaveCurrentUser();
                        }
                        get
                        {
                                return currentSlot;
                        }
                }

			public List<SavegameSlot> GetEntries()
			{
				return _userSlots;
			}

			public void SaveCurrentUser()
			{
				PlayerPrefs.SetString("currentUser", CurrentSlot.Id);	
			}

			private void LoadUserDefinitions()
			{
				TextAsset xml_file = Resources.Load("Data/Users/userslots") as TextAsset;
				XDocument doc = XDocument.Parse(xml_file.ToString());  

				Create(doc);
			}

			private void Create(XDocument doc)
			{
				
				// Every "userslot" element at any depth becomes a slot, in document order, and the
				// first one is the fallback default.
				IEnumerable<XElement> users =  doc.Root.Descendants("userslot");
				int i = 0;
				foreach(XElement user in users)
				{
					this._userSlots.Add(new SavegameSlot() {	Node = user });
					i++;
				}
                        this._userSlotStatesDictionary = GetSlotStates();
                        i = 0;
                        foreach (SavegameSlot user in this._userSlots)
                        {
                                // Slots missing from the dictionary keep the enum's default value,
                                // Add, because Add is the first member of SavegameState.
                                if (this._userSlotStatesDictionary.ContainsKey(user.Id))
                                {
                                        user.State = this._userSlotStatesDictionary[user.Id];
                                        if (user.State == SavegameSlot.SavegameState.Active)
                                        {
                                                // This goes through the setter, which also writes
                                                // "currentUser" to PlayerPrefs.
                                                CurrentSlot = user;
                                        }
                                }
                                else{
                                        continue;
                                }
                                i++;
                        }

                        // This falls back to the first slot when no state came out Active, for
                        // instance when a returning player has no save directory for any slot.
                        if (CurrentSlot == null && _userSlots.Count > 0)
                        {
                                CurrentSlot = _userSlots[0];
                                CurrentSlot.State = SavegameSlot.SavegameState.Active;
                        }
                }

                private Dictionary<string, SavegameSlot.SavegameState> GetSlotStates()
                {
                        Dictionary<string, SavegameSlot.SavegameState> returnDict = new Dictionary<string, SavegameSlot.SavegameState>();

                        // GetString returns an empty string when the key has never been set.
                        string currentUser = PlayerPrefs.GetString("currentUser");
                    
                        // It is the first time:
				if(currentUser == string.Empty)
				{
					string defaultSlot = string.Empty;
					// we assume the first slot is the default.
				foreach (SavegameSlot slot in this._userSlots)
				{
							defaultSlot = defaultSlot == string.Empty ? slot.Id : defaultSlot;
					// Every slot starts as Add; a duplicate slot id in the XML makes Add throw
					// ArgumentException.
					returnDict.Add(slot.Id, SavegameSlot.SavegameState.Add );
				}
				if (returnDict.Count > 0 && returnDict.ContainsKey (defaultSlot)) {
					returnDict [defaultSlot] = SavegameSlot.SavegameState.Active;
				}

                        }
                        else
                        {
                                returnDict.Clear();

                                // For a returning player, only slots with a save directory are
                                // listed, each as Inactive.
                                List<string> existingSlotIds = this.saveLoadProxy.GetExistingSlotIds();

                                foreach (SavegameSlot slot in this._userSlots)
                                {
                                        if (existingSlotIds.Contains(slot.Id))
                                        {
                                                returnDict.Add(slot.Id, SavegameSlot.SavegameState.Inactive);
                                        }
                                }

                                if(returnDict.Count > 0)
                                {
                                        if(returnDict.ContainsKey(currentUser))
                                        {
                                                returnDict[currentUser] = SavegameSlot.SavegameState.Active;
                                        }
                                        else
                                        {
                                                // The indexer adds the first slot even if it has no
                                                // save directory. For example, slots s1, s2 and s3
                                                // with a directory only for s2 and current user s3
                                                // give {s2: Inactive, s1: Active}; s3 then keeps
                                                // Add.
                                                returnDict[_userSlots[0].Id] = SavegameSlot.SavegameState.Active;      
                                        }
                                }
                        }

                        return returnDict;
                }
        }
}
