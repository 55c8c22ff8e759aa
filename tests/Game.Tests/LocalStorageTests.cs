/*
 * Round-trips a save through LocalStorage in a new temporary data folder. A load before any save
 * leaves SavedState null, and a second instance initialised with the same path reads the saved
 * document back and lists the slot folder.
 */
using System;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using Xunit;
using model;

namespace Game.Tests
{
	public class LocalStorageTests
	{
		[Fact]
		public void SaveThenLoadReadsTheDocumentBackAndAMissingFileGivesNull()
		{
			// A new folder for each run keeps saves from earlier runs from being loaded.
			Engine.DataPath = Path.Combine(Path.GetTempPath(), "localstorage-" + Guid.NewGuid().ToString("N"));
			LocalStorage storage = new LocalStorage();
			storage.Init("GameState/slot1", "GameState", string.Empty);
			storage.Load();
			Assert.Null(storage.SavedState);

			storage.SavedState = new XDocument(new XElement("game", new XAttribute("savedAt", "1")));
			storage.Save();

			LocalStorage other = new LocalStorage();
			other.Init("GameState/slot1", "GameState", string.Empty);
			other.Load();
			Assert.Equal("1", other.SavedState.Root.Attribute("savedAt").Value);
			Assert.Equal(new[] { "slot1" }, other.GetDirectories("GameState").ToArray());
		}
	}
}
