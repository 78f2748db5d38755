using System;

namespace Assets.ResourceObjects
{
	/// <summary>An item's translated description texts.</summary>
	[Serializable]
	public class ItemTranslation : DescriptionList
	{
	}
}
