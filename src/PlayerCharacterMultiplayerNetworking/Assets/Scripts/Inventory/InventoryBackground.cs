/*
 * Lets a click on the inventory background UI tell the InventoryManager on the assigned GameObject
 * to drop the item it is holding.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InventoryBackground : MonoBehaviour, IPointerClickHandler
{
    [Header("Inventory manager")]
    public GameObject InventoryManager;
    private InventoryManager manager;

    public void Awake()
    {
        // The InventoryManager field must be assigned in the Inspector, or this line throws before
        // manager is set.
        manager = InventoryManager.GetComponent<InventoryManager>();
        Debug.Log(manager.name);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (manager != null)
        {
            // The null check covers a target GameObject that has no InventoryManager component.
            manager.DropHeldItem();
        }
    }
}
