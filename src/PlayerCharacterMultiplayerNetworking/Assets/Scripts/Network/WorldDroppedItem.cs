/*
 * Networked item lying in the world. The server writes its code and quantity through Setup, and
 * every peer refreshes its sprite from ItemDatabase when the code changes. When a player enters
 * its trigger, the server alone moves the quantity into that player's InventoryManager, keeps the
 * remainder, and despawns the item when none is left.
 */
using Unity.Netcode;
using UnityEngine;

public class WorldDroppedItem : NetworkBehaviour
{
    /// <summary>
    /// Only the server may write these; clients read them. The code is stored as a fixed-size
    /// string, so item codes must fit its capacity.
    /// </summary>
    public NetworkVariable<Unity.Collections.FixedString128Bytes> ItemCode = new(writePerm: NetworkVariableWritePermission.Server);
    public NetworkVariable<int> Quantity = new(writePerm: NetworkVariableWritePermission.Server);

    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// A SpriteRenderer is added if the prefab lacks one, so UpdateSprite always has a renderer.
    /// </summary>
    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        }
    }

    /// <summary>
    /// The direct call below covers a code that is already set at spawn; the handler covers later
    /// changes.
    /// </summary>
    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();

        // UI cập nhật
        ItemCode.OnValueChanged += (oldVal, newVal) => UpdateSprite(newVal.ToString());
        UpdateSprite(ItemCode.Value.ToString());
    }

    public void Setup(string itemCode, int quantity)
    {
        ItemCode.Value = itemCode;
        Quantity.Value = quantity;
    }

    /// <summary>
    /// An unknown code or a missing worldIcon leaves the current sprite unchanged.
    /// </summary>
    private void UpdateSprite(string code)
    {
        Item itemDef = ItemDatabase.Instance?.GetItemByCode(code);
        if (itemDef != null && itemDef.worldIcon != null)
        {
            spriteRenderer.sprite = itemDef.worldIcon;
        }
    }

    // Server interacts
    void OnTriggerEnter2D(Collider2D collision)
    {
        // Trigger events fire on every peer, but only the server may write the network variables
        // or despawn.
        if (!IsServer) return;

        // Colliders without a NetworkObject, such as scenery, are ignored with a log message.
        NetworkObject netObj = collision.GetComponent<NetworkObject>();
        if (netObj == null)
        {
            Debug.Log("Host can not interact with player, network object not found!");
            return;
        }

        PlayerInventory invHolder = netObj.GetComponent<PlayerInventory>();
        if (invHolder == null)
        {
            Debug.Log("Can not get the inventory from player");
            return;
        }

        // Non-null only on a player whose InventoryManager was assigned where this runs, as set in
        // PlayerInventory.OnNetworkSpawn.
        InventoryManager manager = invHolder.InventoryManager;
        if (manager == null)
        {
            Debug.Log("Can not get the inventory manager from player");
            return;
        }

        if (manager != null)
        {
            // Same remainder rule as PickupItemServerRpc: the quantity Add returns is kept, and
            // zero removes the item.
            Quantity.Value = manager.Add(ItemDatabase.Instance?.GetItemByCode(ItemCode.Value.ToString()), Quantity.Value);
            if (Quantity.Value == 0) NetworkObject.Despawn();
        }
    }
}
