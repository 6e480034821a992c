using System;
using UnityEngine;

namespace MiteZa.SaveSystem
{
	/// <summary>
	/// Stores data required for the basic save/load menu presentation
	/// </summary>
	[Serializable]
	public class SaveInfoModule : SaveModule
	{
		public int slotId;
		public string name;
		public string lastSaveTime;
		public string screenshotPath;

		public override string GetJsonSaveData()
		{
			// Overwritten on every save: the name becomes the slot id, and the time is formatted
			// for the current culture.
			name = slotId.ToString();
			lastSaveTime = DateTime.Now.ToString("G");

			return base.GetJsonSaveData();
		}
	}
}
