// Stand-in for Netcode for GameObjects (Unity.Netcode, its Components and Unity Transport) and the
// Unity.Collections string it carries. One process is one peer and nothing is replicated; a UDP
// datagram stands in for the transport's connect handshake only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace Unity.Collections
{
    public struct FixedString128Bytes
    {
        string value;
        public static implicit operator FixedString128Bytes(string s) => new() { value = s };
        public override string ToString() => value ?? "";
    }
}

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton;
        public bool IsServer, IsClient, IsListening;
        public ulong LocalClientId;
        public Dictionary<ulong, NetworkClient> ConnectedClients = new();
        public event Action<ulong> OnClientConnectedCallback, OnClientDisconnectCallback;
        UdpClient socket;
        ulong nextClientId;

        void Awake() => Singleton = this;

        public bool StartHost()
        {
            var data = GetComponent<UnityTransport>().ConnectionData;
            socket = new UdpClient(new IPEndPoint(IPAddress.Parse(data.Address), data.Port));
            IsServer = IsClient = IsListening = true;
            foreach (var g in PlayerLoop.scene.ToArray())
                if (g.GetComponent<NetworkObject>() is { IsSpawned: false } o) o.Spawn();
            Connect(nextClientId++);
            return true;
        }

        public bool StartClient()
        {
            var data = GetComponent<UnityTransport>().ConnectionData;
            if (!IPAddress.TryParse(data.Address, out var address))
            {
                Debug.LogError($"Invalid network endpoint: {data.Address}:{data.Port}.");
                return false;
            }
            socket = new UdpClient();
            socket.Connect(address, data.Port);
            socket.Send(new byte[1], 1);
            IsClient = IsListening = true;
            return true;
        }

        public void Shutdown()
        {
            socket?.Dispose();
            socket = null;
            IsServer = IsClient = IsListening = false;
            ConnectedClients.Clear();
        }

        void Connect(ulong clientId)
        {
            ConnectedClients[clientId] = new NetworkClient();
            OnClientConnectedCallback?.Invoke(clientId);
        }

        // The host answers each connect datagram with the next client id; a client takes its id from the answer.
        void Update()
        {
            if (socket == null) return;
            if (socket.Client.Poll(0, SelectMode.SelectError))
            {
                Shutdown();
                OnClientDisconnectCallback?.Invoke(LocalClientId);
                return;
            }
            while (socket.Available > 0)
            {
                IPEndPoint sender = null;
                byte[] datagram = socket.Receive(ref sender);
                if (IsServer)
                {
                    socket.Send(BitConverter.GetBytes(nextClientId), 8, sender);
                    Connect(nextClientId++);
                }
                else
                {
                    LocalClientId = BitConverter.ToUInt64(datagram);
                    OnClientConnectedCallback?.Invoke(LocalClientId);
                }
            }
        }
    }

    public class NetworkClient { public NetworkObject PlayerObject; }

    public class NetworkObject : MonoBehaviour
    {
        public bool IsSpawned;
        public ulong OwnerClientId;

        public void Spawn()
        {
            IsSpawned = true;
            foreach (var b in gameObject.components.OfType<NetworkBehaviour>().ToArray()) b.OnNetworkSpawn();
        }

        public void SpawnAsPlayerObject(ulong clientId)
        {
            OwnerClientId = clientId;
            NetworkManager.Singleton.ConnectedClients[clientId].PlayerObject = this;
            Spawn();
        }

        public void Despawn()
        {
            IsSpawned = false;
            Destroy(gameObject);
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
        public bool IsServer => NetworkManager.IsServer;
        public bool IsOwner => NetworkObject.OwnerClientId == NetworkManager.LocalClientId;
        public virtual void OnNetworkSpawn() { }
    }

    public enum NetworkVariableWritePermission { Server }

    public class NetworkVariable<T>
    {
        T value;
        public Action<T, T> OnValueChanged;

        /// <summary>
        /// The write permission is ignored here, so any code can set Value; in Netcode for
        /// GameObjects only the permitted side may write it.
        /// </summary>
        public NetworkVariable(NetworkVariableWritePermission writePerm) { }

        public T Value
        {
            get => value;
            set
            {
                T previous = this.value;
                this.value = value;
                if (!Equals(previous, value)) OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public class ServerRpcAttribute : Attribute { public bool RequireOwnership; }

    public struct ServerRpcParams { public ServerRpcReceiveParams Receive; }

    public struct ServerRpcReceiveParams { public ulong SenderClientId; }

    public struct NetworkObjectReference
    {
        NetworkObject networkObject;
        /// <summary>
        /// This stub accepts a null or unspawned object, and TryGet only checks for null; the real
        /// struct throws when made from a null or unspawned NetworkObject.
        /// </summary>
        public static implicit operator NetworkObjectReference(NetworkObject o) => new() { networkObject = o };

        public bool TryGet(out NetworkObject o)
        {
            o = networkObject;
            return o != null;
        }
    }
}

namespace Unity.Netcode.Components
{
    /// <summary>
    /// Both components sync nothing in this stub, while the real ones replicate the transform and
    /// animator state to other peers.
    /// </summary>
    public class NetworkTransform : NetworkBehaviour { protected virtual bool OnIsServerAuthoritative() => true; }

    public class NetworkAnimator : NetworkBehaviour { protected virtual bool OnIsServerAuthoritative() => true; }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public ConnectionAddressData ConnectionData;

        public struct ConnectionAddressData
        {
            public string Address;
            public ushort Port;
        }
    }
}
