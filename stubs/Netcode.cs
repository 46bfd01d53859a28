// Stand-in for Unity's Netcode for GameObjects (Unity.Netcode, .Components, .Transports.UTP): host and clients in one process, no wire.
using System;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsClient { get; private set; }
        public ulong LocalClientId { get; private set; }

        void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public bool StartHost()
        {
            IsServer = IsHost = IsClient = true;
            LocalClientId = ServerClientId;
            return true;
        }

        /// <summary>Without a wire no server hands out the id: the client takes the first one a server gives.</summary>
        public bool StartClient()
        {
            IsClient = true;
            LocalClientId = ServerClientId + 1;
            return true;
        }
    }

    public class NotServerException : Exception
    {
        public NotServerException(string message) : base(message)
        {
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId { get; private set; }
        public bool IsSpawned { get; private set; }

        public void Spawn(bool destroyWithScene = false) => SpawnWithOwnership(NetworkManager.ServerClientId, destroyWithScene);

        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false)
        {
            if (!NetworkManager.Singleton.IsServer)
            {
                throw new NotServerException("Only the server can spawn NetworkObjects");
            }
            // Spawning here only records the owner and the flag, unlike Netcode for GameObjects,
            // which also creates the object on the clients.
            OwnerClientId = clientId;
            IsSpawned = true;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
        public bool IsOwner => NetworkObject is NetworkObject o && o.IsSpawned && o.OwnerClientId == NetworkManager.Singleton.LocalClientId;

        public virtual void OnDestroy()
        {
        }
    }

    public enum RpcDelivery { Reliable, Unreliable }

    /// <summary>
    /// The attribute only marks a method in this stub, so a call runs at once on the caller, unlike
    /// Netcode for GameObjects, where a client's call is sent to the server.
    /// </summary>
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    public class ClientRpcAttribute : Attribute
    {
        public RpcDelivery Delivery = RpcDelivery.Reliable;
    }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;

        /// <summary>Whether this side may move the transform: the server's when server-authoritative, else the owner's.</summary>
        public bool CanCommitToTransform => OnIsServerAuthoritative() ? NetworkManager.Singleton.IsServer : IsOwner;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public (string address, ushort port, byte[] allocationId, byte[] key, byte[] connectionData, byte[] hostConnectionData) RelayData;

        public void SetRelayServerData(string ipv4Address, ushort port, byte[] allocationIdBytes, byte[] keyBytes, byte[] connectionDataBytes, byte[] hostConnectionDataBytes = null, bool isSecure = false)
        {
            RelayData = (ipv4Address, port, allocationIdBytes, keyBytes, connectionDataBytes, hostConnectionDataBytes);
        }

        public void SetClientRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] keyBytes, byte[] connectionDataBytes, byte[] hostConnectionDataBytes, bool isSecure = false)
        {
            SetRelayServerData(ipAddress, port, allocationIdBytes, keyBytes, connectionDataBytes, hostConnectionDataBytes, isSecure);
        }
    }
}
