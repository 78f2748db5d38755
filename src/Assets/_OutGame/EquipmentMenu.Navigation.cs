using _GUI._Daikon.Core;

namespace Assets._OutGame
{
	/// <summary>
	/// The part of the equipment page that the menu navigation reads: back is refused while an item
	/// is dragged. The page itself (EquipmentMenu.cs) comes into the build with the profile menus.
	/// </summary>
	public partial class EquipmentMenu : UIMenu
	{
		public static EquipmentMenu instance;

		public bool IsDraggingItem { get; set; }

		protected override void Awake()
		{
			base.Awake();
			instance = this;
		}
	}
}
