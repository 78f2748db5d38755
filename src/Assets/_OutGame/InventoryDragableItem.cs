using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Assets._OutGame
{
	/// <summary>
	/// An item's control on the equipment page, on a page grid or in a hero slot. Pressed, it is
	/// picked up; released over the salvage ribbon it is offered for salvage, elsewhere it goes
	/// where the page places it (a hero slot, free cells, a page ribbon) or back where it was.
	/// The items of a hero the player doesn't own are only shown.
	/// </summary>
	public class InventoryDragableItem : MonoBehaviour
	{
		public dfTextureSprite Icon;
		public dfLabel NameLabel;

		public Item item;
		public bool isEquipped;
		public EquipmentItemType itemType;
		public EquipmentSlot equippedSlot;

		private EquipmentMenu _menu;
		private uint _baseWidth;
		private uint _baseHeight;
		private bool _isHeld;

		public Item Item
		{
			get { return item; }
		}

		public bool IsEquipped
		{
			get { return isEquipped; }
		}

		public dfControl Control
		{
			get { return GetComponent<dfControl>(); }
		}

		/// <summary>An item the hero can't use is greyed; a usable one shows its element's tint.</summary>
		public bool IsCompatible
		{
			set
			{
				if (value)
				{
					UIColors.instance.SetupIconTint(item, Icon);
				}
				else
				{
					UIColors.instance.SetIncompatibleTint(item, Icon);
				}
			}
		}

		public void Init(Item item, uint baseWidth, uint baseHeight, EquipmentMenu menu, EquipmentSlot slot, InventoryCommonDrag dragParent)
		{
			this.item = item;
			itemType = item.ItemType;
			_menu = menu;
			_baseWidth = baseWidth;
			_baseHeight = baseHeight;
			Control.Size = new Vector2(item.SizeX * baseWidth, item.SizeY * baseHeight);
			Icon.Texture = item.Texture;
			// Each item tints its own copy of the prefab's material.
			Icon.Material = new Material(Icon.Material);
			var definition = PersistentSingleton<InitDataManager>.instance.GetOutGameItem(item.DefId);
			NameLabel.Text = definition == null || string.IsNullOrEmpty(definition.LocalizedItemName) ? item.DefId : definition.LocalizedItemName;
			UIColors.instance.SetUpLabelGradient(item, NameLabel);
			IsCompatible = EquipmentMenu.IsItemCompatibleWithHero(menu.CurrentHero, item);
			Control.MouseDown += OnPickUp;
			Control.MouseUp += OnDrop;
			if (slot != null)
			{
				Equip(slot);
			}
			else
			{
				Control.RelativePosition = new Vector3(item.PosX * baseWidth, item.PosY * baseHeight);
			}
		}

		private void OnPickUp(dfControl control, dfMouseEventArgs args)
		{
			if (!_menu.CanDrag || !_menu.CurrentHero.IsOwned)
			{
				return;
			}
			_isHeld = true;
			_menu.PickUpItem(this);
		}

		private void OnDrop(dfControl control, dfMouseEventArgs args)
		{
			if (!_isHeld)
			{
				return;
			}
			_isHeld = false;
			EquipmentSlot slot;
			Vector3 position;
			int page;
			if (Control.GetScreenRect().Intersects(_menu.SalvageRibbon.GetScreenRect()))
			{
				_menu.TrySalvageItem(Control, this, item);
				SetToStartPosition();
			}
			else if (_menu.CanPlaceItem(Control, item, item.Size, isEquipped, out slot, out position, out page))
			{
				SetPosition(slot, position, new Vector2(position.x / _baseWidth, position.y / _baseHeight), page);
			}
			else
			{
				SetToStartPosition();
			}
			_menu.SetCurrentItem(null);
		}

		public bool IsItemOnPosition(Vector2 position)
		{
			return position.x >= item.PosX && position.x < item.PosX + item.SizeX && position.y >= item.PosY && position.y < item.PosY + item.SizeY;
		}

		/// <summary>Into the slot (of a type other than None), or onto the page's grid at the position and cell.</summary>
		public void SetPosition(EquipmentSlot slot, Vector3 position, Vector2 gridPosition, int page)
		{
			if (slot != null && slot.ItemType != EquipmentItemType.None)
			{
				Equip(slot);
				return;
			}
			if (equippedSlot != null)
			{
				if (equippedSlot.Mark != null)
				{
					equippedSlot.Mark.Show();
				}
			}
			isEquipped = false;
			equippedSlot = null;
			item.PageNo = page;
			item.PosX = (int)gridPosition.x;
			item.PosY = (int)gridPosition.y;
			MoveTo(_menu.GetPageControl(page), position);
		}

		private void Equip(EquipmentSlot slot)
		{
			isEquipped = true;
			equippedSlot = slot;
			if (slot.Mark != null)
			{
				slot.Mark.Hide();
			}
			MoveTo(slot.Slot.Parent, slot.Slot.RelativePosition);
		}

		private void MoveTo(dfControl parent, Vector3 position)
		{
			if (Control.Parent != parent)
			{
				if (Control.Parent != null)
				{
					Control.Parent.RemoveControl(Control, false);
				}
				parent.AddControl(Control);
			}
			Control.RelativePosition = position;
		}

		/// <summary>Back to its slot or its cells.</summary>
		public void SetToStartPosition()
		{
			if (isEquipped)
			{
				MoveTo(equippedSlot.Slot.Parent, equippedSlot.Slot.RelativePosition);
			}
			else
			{
				MoveTo(_menu.GetPageControl(item.PageNo), new Vector3(item.PosX * _baseWidth, item.PosY * _baseHeight));
			}
		}

		/// <summary>Hides the control and asks the server to salvage the item.</summary>
		public void RefreshSalvage()
		{
			Control.Hide();
			_menu.SalvageItem(this);
		}

		/// <summary>A held item goes back when the page hides.</summary>
		public void EquipmentMenuHide()
		{
			if (_isHeld)
			{
				_isHeld = false;
				SetToStartPosition();
				_menu.SetCurrentItem(null);
			}
		}

		public void Show()
		{
			Control.Show();
		}

		public void Remove()
		{
			Control.Parent.RemoveControl(Control, true);
		}
	}
}
