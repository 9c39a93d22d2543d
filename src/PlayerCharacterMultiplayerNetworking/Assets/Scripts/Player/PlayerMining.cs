/*
 * Caches the PlayerController on the same GameObject in Awake.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerMining : NetworkBehaviour
{
    private PlayerController playerController;

    void Awake()
    {
        playerController = GetComponent<PlayerController>();
    }

    void Update()
    {
    }
}
