/*
 * Scene-wide lookup from item code to Item asset. Awake keeps the first instance as Instance and
 * destroys any later duplicate's GameObject. It then indexes allItems by itemCode, and
 * GetItemByCode reads from that dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDatabase : MonoBehaviour
{
    [Header("All items")]
    public Item[] allItems;
    public static ItemDatabase Instance { get; private set; }

    Dictionary<string, Item> itemsByCode;

    void Awake()
    {
        // A second database object destroys its whole GameObject, so nothing else should live on
        // it.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // Load data
        itemsByCode = new Dictionary<string, Item>();
        foreach (var item in allItems)
        {
            // Indexer assignment means that when two items share a code, the later one in allItems
            // wins and no exception is thrown.
            itemsByCode[item.itemCode] = item;
        }
    }

    public Item GetItemByCode(string code)
    {
        // An unknown code yields null rather than throwing; a null code would throw, as Dictionary
        // keys cannot be null.
        itemsByCode.TryGetValue(code, out Item item);
        return item;
    }
}
