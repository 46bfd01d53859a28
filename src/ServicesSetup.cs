/*
 * Sets up Unity Gaming Services and Relay, then starts Netcode as host or client through the relay
 * and reports progress through static events. Awake initializes services, signs in anonymously and
 * only then loads the MainMenu scene. CreateRelay allocates a relay and starts a host, while
 * JoinRelay joins with a code and starts a client. Both raise OnRelayJoinStarted first, then
 * OnRelayJoined with the code on success or OnRelayJoinFailed on error.
 */
using System;
using UnityEngine;
using Unity.Services.Core;
using Unity.Services.Authentication;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;

public class ServicesSetup : MonoBehaviour
{
    public static ServicesSetup singleton;
    /// <summary>
    /// Passed to CreateAllocationAsync as the number of connections the allocation accepts.
    /// </summary>
    public static int maximumConnections = 11;
    public static string joinCode;

    public static event ReturnEmpty_Delegate OnServicesSignedIn;
    public static event ReturnEmpty_Delegate OnRelayJoinFailed, OnRelayJoinStarted;
    public static event ReturnString_Delegate OnRelayJoined;

    /// <summary>
    /// Awake is async void so it can await sign-in, and duplicates are destroyed before any service
    /// call.
    /// </summary>
    private async void Awake()
    {
        if (singleton != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            singleton = this;
        }
        DontDestroyOnLoad(gameObject);
        await UnityServices.InitializeAsync();
        AuthenticationService.Instance.SignedIn += () =>
        {
            OnServicesSignedIn?.Invoke();
        };
        await AuthenticationService.Instance.SignInAnonymouslyAsync();
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
    }
    private void OnDisable()
    {
        AuthenticationService.Instance.SignedIn -= () =>
        {
            
        };
    }

    public static async void CreateRelay()
    {
        OnRelayJoinStarted?.Invoke();
        try
        {
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(maximumConnections);
            joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            // The transport must be given relay data before StartHost, so that the host connects
            // through the relay allocation.
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(allocation.RelayServer.IpV4,
             (ushort)allocation.RelayServer.Port, allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData);
            NetworkManager.Singleton.StartHost();
            OnRelayJoined.Invoke(joinCode);

        }
        catch (Exception e)
        {
            OnRelayJoinFailed?.Invoke();
            Debug.LogError(e);
            // After the failure event is raised and the error logged, the exception is rethrown to
            // the caller's context.
            throw;
        }
        AuthenticationService.Instance.SignedIn -= () =>
        {
            
        };
        
    }
    public static async void JoinRelay(string _joinCode)
    {
        OnRelayJoinStarted?.Invoke();
        try
        {
            JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(_joinCode);
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetClientRelayData(joinAllocation.RelayServer.IpV4,
             (ushort)joinAllocation.RelayServer.Port, joinAllocation.AllocationIdBytes, joinAllocation.Key,
             joinAllocation.ConnectionData, joinAllocation.HostConnectionData);
            // joinCode is stored only after the relay join and transport setup succeed.
            joinCode = _joinCode;
            NetworkManager.Singleton.StartClient();
            OnRelayJoined?.Invoke(joinCode);
        }
        catch (Exception)
        {
            OnRelayJoinFailed?.Invoke();
            throw;
        }
        AuthenticationService.Instance.SignedIn -= () =>
        {
            
        };
    }
    public delegate void ReturnEmpty_Delegate();
    public delegate void ReturnString_Delegate(string joinCode);
}
