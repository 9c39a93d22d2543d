/*
 * Server-side inventory requests reachable through a static Instance. DropItemServerRpc spawns a
 * networked WorldDroppedItem near a given position. PickupItemServerRpc finds the requesting
 * client's player, moves the drop's quantity into that player's InventoryManager, and despawns the
 * drop once it is empty.
 */
using Unity.Netcode;
using UnityEngine;

public class ServerInventoryActions : NetworkBehaviour
{
    /// <summary>
    /// Set in Awake; a duplicate destroys its own GameObject.
    /// </summary>
    public static ServerInventoryActions Instance { get; private set; }

    [Header("Prefabs")]
    public GameObject WorldDroppedItemPrefab;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    [ServerRpc(RequireOwnership = false)]
    public void DropItemServerRpc(string itemCode, int quantity, Vector3 position)
    {
        // Drops nothing when the network session is not running.
        if (NetworkManager == null || !NetworkManager.IsListening) return;

        //Spawn
        Vector2 randOffset = UnityEngine.Random.insideUnitCircle * 1.9f;
        // Offset lies within a 1.9-unit radius on the X-Y plane, so Z stays at the given
        // position's depth. For example, (0.5, -1.2) moves the drop half a unit right and 1.2
        // down.
        Vector3 spawnPos = position + new Vector3(randOffset.x, randOffset.y, 0);

        // The prefab must carry both WorldDroppedItem and NetworkObject.
        GameObject itemObj = Instantiate(WorldDroppedItemPrefab, spawnPos, Quaternion.identity);
        WorldDroppedItem dropComp = itemObj.GetComponent<WorldDroppedItem>();
        NetworkObject netObj = itemObj.GetComponent<NetworkObject>();
        netObj.Spawn();
        // The values are written after Spawn, so they reach clients as network variable changes,
        // and WorldDroppedItem's change handler then sets the sprite.
        dropComp.Setup(itemCode, quantity);
    }

    //Player sends
    [ServerRpc(RequireOwnership = false)]
    public void PickupItemServerRpc(NetworkObjectReference itemRef, ServerRpcParams rpcParams = default)
    {
        // RequireOwnership = false lets any client call this for objects it does not own.
        if (NetworkManager == null || !NetworkManager.IsListening) return;

        // The call does nothing if the reference no longer resolves, such as after the drop has
        // despawned.
        if (!itemRef.TryGet(out NetworkObject itemObj)) return;

        WorldDroppedItem dropComp = itemObj.GetComponent<WorldDroppedItem>();
        if (dropComp == null) return;

        // The sender id comes from the RPC metadata, so the item goes to the client who sent the
        // request.
        ulong clientId = rpcParams.Receive.SenderClientId;
        if (NetworkManager.Singleton.ConnectedClients.TryGetValue(clientId, out NetworkClient client))
        {
            var playerObj = client.PlayerObject;
            var inventoryHolder = playerObj.GetComponent<PlayerInventory>();
            // Requires the sender's player to have a PlayerInventory with an assigned
            // InventoryManager; otherwise the drop is left untouched.
            if (inventoryHolder?.InventoryManager != null)
            {
                InventoryManager manager = inventoryHolder.InventoryManager;
                // Add's return value becomes the drop's remaining quantity. Example: a drop of 10
                // that gets back 4 stays in the world holding 4.
                dropComp.Quantity.Value = manager.Add(ItemDatabase.Instance.GetItemByCode(dropComp.ItemCode.Value.ToString()), dropComp.Quantity.Value);
                // Only an empty drop is removed, so a partial pickup leaves the rest for later.
                if (dropComp.Quantity.Value == 0) itemObj.Despawn();
            }
        }
    }
}
