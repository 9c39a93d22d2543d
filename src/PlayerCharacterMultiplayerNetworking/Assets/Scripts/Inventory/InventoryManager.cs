/*
 * Keeps the inventory's slots and the stack held on the cursor, fills slots as items arrive and
 * passes a dropped held stack to the player inventory.
 */
using System.Linq;
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    [Header("Slots")]
    public InventorySlot[] slots;

    [Header("Held on the cursor")]
    public Item heldItem;
    public int heldQuantity;

    private PlayerInventory playerInventory;

    public void SetPlayerInventory(PlayerInventory inventory)
    {
        playerInventory = inventory;
    }

    // Tops up the stacks of this item first, then fills empty slots; returns the quantity that does not fit
    public int Add(Item item, int quantity)
    {
        if (item == null) return quantity;

        // false sorts before true, so slots already holding this item are topped up before empty
        // ones, and each group stays in slot order.
        foreach (InventorySlot slot in slots.OrderBy(s => s.item != item))
        {
            if (quantity > 0 && (slot.item == item || slot.item == null))
            {
                // With maxStack 4 and an empty slot, adding 5 moves 4 and leaves 1 to return.
                int moved = System.Math.Min(quantity, item.maxStack - slot.quantity);
                slot.Set(item, slot.quantity + moved);
                quantity -= moved;
            }
        }
        return quantity;
    }

    public void DropHeldItem()
    {
        if (heldItem == null) return;

        playerInventory.DropItem(heldItem.itemCode, heldQuantity, playerInventory.transform.position);
        heldItem = null;
        heldQuantity = 0;
    }
}
