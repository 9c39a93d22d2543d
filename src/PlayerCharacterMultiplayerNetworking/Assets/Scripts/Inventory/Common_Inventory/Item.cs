/*
 * Editor-created definition of an inventory item, identified by itemCode, with separate icons for
 * the inventory and the world, and a default maxStack of 99.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "InventoryItem", menuName = "Inventory/Item")]
public class Item : ScriptableObject
{
    public string itemCode;
    public string itemName;

    [TextArea]
    public string description;

    public Sprite icon;
    public Sprite worldIcon;

    public int maxStack = 99;
}
