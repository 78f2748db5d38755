using System;
using System.Collections.Generic;

namespace Assets.ResourceObjects
{
	/// <summary>Texts that a description's "$n" placeholders stand for, by number.</summary>
	[Serializable]
	public class DescriptionList
	{
		public List<string> Descriptions = new List<string>();
	}
}
