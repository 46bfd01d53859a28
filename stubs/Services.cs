// Stand-in for Unity Gaming Services (Unity.Services.Core, .Authentication, .Relay): no sign-in or relay server here; allocations are kept in a folder under the system's temp folder, so that games on this machine can join each other.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Unity.Services.Core;
using Unity.Services.Relay.Models;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initializing, Initialized }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        public static async Task InitializeAsync()
        {
            State = ServicesInitializationState.Initializing;
            await Task.Yield();
            State = ServicesInitializationState.Initialized;
        }
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        public event Action SignedIn;
        public bool IsSignedIn { get; private set; }

        /// <summary>
        /// Sets the signed-in state and raises the event without any network request, unlike the
        /// real service, which authenticates against Unity's servers.
        /// </summary>
        public async Task SignInAnonymouslyAsync()
        {
            if (UnityServices.State != ServicesInitializationState.Initialized)
            {
                throw new InvalidOperationException("Unity Services are not initialized");
            }
            await Task.Yield();
            IsSignedIn = true;
            SignedIn?.Invoke();
        }
    }
}

namespace Unity.Services.Relay.Models
{
    public class RelayServer
    {
        public string IpV4 { get; set; }
        public int Port { get; set; }
    }

    public class Allocation
    {
        public Guid AllocationId { get; set; }
        public RelayServer RelayServer { get; set; }
        public byte[] AllocationIdBytes { get; set; }
        public byte[] Key { get; set; }
        public byte[] ConnectionData { get; set; }
    }

    public class JoinAllocation : Allocation
    {
        public byte[] HostConnectionData { get; set; }
    }
}

namespace Unity.Services.Relay
{
    public class RelayServiceException : Exception
    {
        public RelayServiceException(string message) : base(message)
        {
        }
    }

    public class RelayService
    {
        public static RelayService Instance { get; } = new RelayService();
        static readonly string folder = Path.Combine(Path.GetTempPath(), "UnityRelay");

        static Allocation NewAllocation(RelayServer server)
        {
            var id = Guid.NewGuid();
            return new JoinAllocation { AllocationId = id, AllocationIdBytes = id.ToByteArray(), RelayServer = server, Key = RandomNumberGenerator.GetBytes(64), ConnectionData = RandomNumberGenerator.GetBytes(16) };
        }

        /// <summary>
        /// The maxConnections and region arguments are ignored in this stub, and the relay server
        /// is always the local address on port 7777; the real service returns a relay server that
        /// it chooses.
        /// </summary>
        public async Task<Allocation> CreateAllocationAsync(int maxConnections, string region = null)
        {
            await Task.Yield();
            Allocation allocation = NewAllocation(new RelayServer { IpV4 = "127.0.0.1", Port = 7777 });
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, allocation.AllocationId + ".json"), JsonSerializer.Serialize(allocation));
            return allocation;
        }

        public async Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            await Task.Yield();
            if (!File.Exists(Path.Combine(folder, allocationId + ".json")))
            {
                throw new RelayServiceException("Allocation not found: " + allocationId);
            }
            string code = new string(Enumerable.Range(0, 6).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[RandomNumberGenerator.GetInt32(32)]).ToArray());
            File.WriteAllText(Path.Combine(folder, code + ".code"), allocationId.ToString());
            return code;
        }

        public async Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            await Task.Yield();
            string path = Path.Combine(folder, joinCode + ".code");
            if (string.IsNullOrWhiteSpace(joinCode) || joinCode.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(path))
            {
                throw new RelayServiceException("Join code not found: '" + joinCode + "'");
            }
            var host = JsonSerializer.Deserialize<Allocation>(File.ReadAllText(Path.Combine(folder, File.ReadAllText(path) + ".json")));
            var join = (JoinAllocation)NewAllocation(host.RelayServer);
            join.HostConnectionData = host.ConnectionData;
            return join;
        }
    }
}
