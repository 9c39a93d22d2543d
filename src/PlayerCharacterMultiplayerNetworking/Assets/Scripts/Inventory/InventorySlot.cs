/*
 * A clickable slot that owns one item stack, mirrors it in its icon and quantity text, and trades
 * it with the manager's cursor stack on click.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour, IPointerClickHandler
{
    [Header("Inventory manager")]
    public GameObject InventoryManager;
    private InventoryManager manager;

    [Header("UI Elements")]
    public Image icon;
    public TMP_Text quantityText;

    public Item item;
    public int quantity;

    public void Awake()
    {
        // InventoryManager must be assigned before this object wakes.
        manager = InventoryManager.GetComponent<InventoryManager>();
    }

    // Swaps the stack held on the cursor with this slot's
    public void OnPointerClick(PointerEventData eventData)
    {
        Item heldItem = manager.heldItem;
        int heldQuantity = manager.heldQuantity;
        manager.heldItem = item;
        manager.heldQuantity = quantity;
        // Holding 3 wood over an empty slot leaves the cursor empty and puts wood 3 here.
        Set(heldItem, heldQuantity);
    }

    public void Set(Item newItem, int newQuantity)
    {
        item = newItem;
        quantity = newQuantity;
        icon.sprite = item != null ? item.icon : null;
        quantityText.text = item != null ? quantity.ToString() : "";
    }
}
