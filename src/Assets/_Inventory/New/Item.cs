using System;
using Assets._Common;

namespace Assets._Inventory.New
{
	/// <summary>An item in a match, named and described in the loaded language.</summary>
	[Serializable]
	public class Item
	{
		public Id Id;
		public string Name;
		public string Description;
	}
}
