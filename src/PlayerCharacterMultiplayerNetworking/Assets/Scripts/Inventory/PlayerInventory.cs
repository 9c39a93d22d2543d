/*
 * Gives the owning player an inventory UI and a key to open it. On network spawn the owner alone
 * instantiates InventoryUI as a child, finds its "Storage" panel and InventoryManager, and passes
 * this component to the manager. E toggles the panel and turns PlayerMovement off while it is
 * open. DropItem forwards drops to the shared ServerInventoryActions server RPC.
 */
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

public class PlayerInventory : NetworkBehaviour
{
    [Header("Prefabs & Components")]
    public GameObject InventoryUI;
    public GameObject WorldDroppedItemPrefab;

    /// <summary>
    /// All three UI references are set only on the owning instance; on every other copy of this
    /// player they stay null.
    /// </summary>
    private GameObject inventoryCanvasInstance;
    private GameObject inventoryMainUI;
    private bool isInventoryOpen = false;
    /// <summary>
    /// Assigned in the owner's OnNetworkSpawn, so on the server it is non-null only for the host's
    /// own player. ServerInventoryActions and WorldDroppedItem read it there.
    /// </summary>
    public InventoryManager InventoryManager { get; set; }

    public override void OnNetworkSpawn()
    {
        // Remote copies of this player get no UI, so each machine builds only its own inventory.
        if (!IsOwner) return;

        if (InventoryUI != null)
        {
            // Parented to the player, so the canvas is destroyed along with the player object.
            inventoryCanvasInstance = Instantiate(InventoryUI, transform);
            // Xử lý bật tắt giao diện
            inventoryMainUI = inventoryCanvasInstance.transform.Find("Storage")?.gameObject;
            // A missing "Storage" child leaves inventoryMainUI null, and ToggleInventory then does
            // nothing.
            InventoryManager = inventoryCanvasInstance.GetComponentInChildren<InventoryManager>();
            if (InventoryManager == null)
            {
                Debug.LogError("InventoryManager not found in instantiated UI prefab!");
            }
        }

        // Cập nhật tham chiếu
        if (InventoryManager != null)
        {
            // Gives the manager a link back to this component.
            InventoryManager.SetPlayerInventory(this);
        }
    }

    void Update()
    {
        // Input on non-owner copies would otherwise toggle someone else's UI.
        if (!IsOwner) return;

        if (Input.GetKeyDown(KeyCode.E))
        {
            ToggleInventory();
        }
    }

    /// <summary>
    /// Only the owner sends the request, and nothing is sent before the server actions singleton
    /// exists.
    /// </summary>
    public void DropItem(string itemCode, int quantity, Vector3 position)
    {
        if (!IsOwner || ServerInventoryActions.Instance == null) return;

        //Do drop on Server
        ServerInventoryActions.Instance.DropItemServerRpc(itemCode, quantity, position);
    }

    private void ToggleInventory()
    {
        // isInventoryOpen is flipped only when a panel exists, so the flag and the panel's active
        // state stay in step.
        if (inventoryMainUI == null) return;

        isInventoryOpen = !isInventoryOpen;
        inventoryMainUI.SetActive(isInventoryOpen);

        // Turning off PlayerMovement stops both its movement and animation updates while the
        // inventory is open.
        var pm = GetComponent<PlayerMovement>();
        if (pm != null)
        {
            pm.enabled = !isInventoryOpen;
        }
    }
}
