/*
 * Event data carrying the chosen model and its target build slot.
 */
using System;
using model.vo.legomodel;

namespace view.components
{
	public class BuildMissionSKUSelectedEvent : EventArgs
	{
        public ModelGameData ModelGameData { get; set; }
		public string SlotId { get; set; }
	}
}
