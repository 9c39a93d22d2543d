/*
 * Spawns a player for each client that connects. Start hooks the connection callback, and only the
 * server acts on it. It clones playerPrefab at a randomly chosen spawn point and registers the
 * clone as that client's player object.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerSpawner : MonoBehaviour
{
    public GameObject playerPrefab;
    public Transform[] spawnPoints;

    void Start()
    {
        // Subscribes once and never unsubscribes, so this needs NetworkManager.Singleton to exist
        // before Start runs.
        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
    }

    void OnClientConnected(ulong clientId)
    {
        // Clients receive this callback too, but only the server may instantiate and spawn
        // networked objects.
        if (!NetworkManager.Singleton.IsServer)
            return;

        // The int overload of Random.Range excludes its upper bound, so any index from 0 to Length
        // - 1 can be chosen. spawnPoints must hold at least one entry.
        var spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];

        GameObject playerInstance = Instantiate(
            playerPrefab,
            spawnPoint.position,
            spawnPoint.rotation
        );

        // playerPrefab must carry a NetworkObject. SpawnAsPlayerObject makes clientId the owner
        // and registers the clone as that client's player object.
        var netObj = playerInstance.GetComponent<NetworkObject>();
        netObj.SpawnAsPlayerObject(clientId);
    }
}
