using System;

namespace Assets.ResourceObjects
{
	/// <summary>A hero's translated description texts.</summary>
	[Serializable]
	public class HeroTranslation : DescriptionList
	{
	}
}
