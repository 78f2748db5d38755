using System;
using System.Collections.Generic;
using System.Linq;
using Galmetec.ServerEngine.Client.Threading;
using Newtonsoft.Json;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// The player's items out of the hero slots: pages of cells (each item at its page and cell)
    /// and the overflow, where items that found no room wait until the player moves them.
    /// </summary>
    public class Inventory
    {
        /// <summary>Raised when the server sends the user's items anew (items, overflow items).</summary>
        public static Action<List<Item>, List<Item>> OnUserItemsRecieve;

        public class Page
        {
            public List<Item> Items = new List<Item>();
        }

        public int PagesCount { get; set; }

        public List<Item> Items { get; set; } = new List<Item>();

        public List<Item> OverflowItems { get; set; } = new List<Item>();

        [JsonIgnore]
        public List<Page> Pages { get; private set; }

        /// <summary>True while a save that blocks the equipment waits for the server.</summary>
        [JsonIgnore]
        public bool IsEquipmentBlocked { get; private set; }

        [JsonIgnore]
        public bool IsOverflowEmpty
        {
            get { return OverflowItems.Count == 0; }
        }

        public void GeneratePages(List<Item> items)
        {
            Pages = Enumerable.Range(0, PagesCount).Select(page => new Page { Items = items.Where(item => item.PageNo == page).ToList() }).ToList();
        }

        public void RefreshGrids()
        {
            GeneratePages(Items);
        }

        /// <summary>Puts the item on a page at a cell; an item from the overflow or a hero joins the pages.</summary>
        public void PlaceItem(Item item, int page, int x, int y)
        {
            item.PageNo = page;
            item.PosX = x;
            item.PosY = y;
            item.IsInOverflow = false;
            OverflowItems.Remove(item);
            if (!Items.Contains(item))
            {
                Items.Add(item);
            }
            GeneratePages(Items);
        }

        public void RemoveItem(Item item)
        {
            Items.Remove(item);
            OverflowItems.Remove(item);
            GeneratePages(Items);
        }

        /// <summary>Sends the items' pages and cells to the server; blockEquipment holds the equipment until it answers.</summary>
        public void SaveItemsPosition(bool blockEquipment)
        {
            IsEquipmentBlocked = blockEquipment;
            int userId = ServiceManager.OutGameUserProfile.UserId;
            List<Item> items = Items.ToList();
            PersistentSingleton<ServiceManager>.instance.ServiceCallbackManager.AddTask(new AsyncTask
            {
                TaskMethod = () => PersistentSingleton<ServiceManager>.instance.UserService.SaveItemsPosition(userId, items),
                Callback = (result, task) => IsEquipmentBlocked = false
            });
        }
    }
}
