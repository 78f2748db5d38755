// Stand-in for the game's Daikon Forge add-on dfRecycleScroll: a scroll list that keeps the last
// items added and shows them in a fixed set of rows made from ItemPrefab under Container (the
// dfControl on this object when unset). After each Add every row is filled again through ItemAdded.
using System.Collections.Generic;
using UnityEngine;

public delegate void dfRecycleItemHandler(dfControl row, int index, object item);

public class dfRecycleScroll : MonoBehaviour
{
    private readonly List<object> _items = new List<object>();

    public GameObject ItemPrefab;
    public dfControl Container;

    // Raised for each row with its index among the kept items (oldest first) and the item.
    public event dfRecycleItemHandler ItemAdded;

    public IList<object> Items
    {
        get { return _items.AsReadOnly(); }
    }

    public void Add(object item, int maxItems)
    {
        _items.Add(item);
        while (_items.Count > Mathf.Max(maxItems, 0))
        {
            _items.RemoveAt(0);
        }
        dfControl container = Container != null ? Container : GetComponent<dfControl>();
        if (container == null || ItemPrefab == null)
        {
            return;
        }
        dfList<dfControl> rows = container.Controls;
        while (rows.Count < _items.Count)
        {
            rows.Add(container.AddPrefab(ItemPrefab));
        }
        for (int i = 0; i < _items.Count; i++)
        {
            ItemAdded?.Invoke(rows[i], i, _items[i]);
        }
    }
}
