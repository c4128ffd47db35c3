using UnityEngine;
using System.Collections.Generic;

public class Inventory : ScriptableObject
{
    [Tooltip("This is how large your inventory will be")]
    public int size = 10;

    /// List of all the pickups in your Inventory
    public List<Pickup> items = new List<Pickup>();

    /// <summary>
    /// Commence to add another item to your inventory list
    /// </summary>
    public bool AddItem(Pickup item)
    {
        // Refuses the item once size is reached; the caller must handle false.
        if (items.Count < this.size)
        {
            items.Add(item);
            return true;

        }
        return false;
    }

    /// <summary>
    /// Using a int, this will fetch an item at that index from your list. Useful for iterating.
    /// </summary>
    public Pickup GetItem(int index)
    {

        // Out of range indexes give null instead of throwing.
        if (index >= 0 && index < items.Count)
        {
            return items[index];
        }
        return null;

    }

    /// <summary>
    /// Using an item, this will remove said item from the list. Useful for when youre want to delete a specific one
    /// </summary>
    public Pickup RemoveItem(Pickup item)
    {
        // An item not in the list gives -1, so nothing is removed and null is returned.
        int index = items.IndexOf(item);
        return RemoveItem(index);
    }

    /// <summary>
    /// Behaves the same as removing an item by an item. This is useful for when you are iterating through your list.
    /// </summary>
    public Pickup RemoveItem(int index)
    {

        Pickup result = null;
        if (index >= 0 && index < items.Count)
        {
            result = items[index];
            items.RemoveAt(index);
        }

        return result;
    }

    /// <summary>
    /// A little bit like contains, returns true of the list contains this item.
    /// </summary>
    public bool hasItem(Pickup item)
    {
        if (items.IndexOf(item) >= 0)
        {
            return true;
        }

        return false;
    }

    public bool hasItem()
    {
        return items.Count >= 1;
    }

    public bool isFull()
    {
        // Exact equality assumes AddItem is the only way items grow.
        return items.Count == size;
    }
}
