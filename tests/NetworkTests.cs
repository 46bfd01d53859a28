/*
 * Checks hosting and joining through the relay, and spawning players. A host gets a six-character
 * room code and relay data and loads Map_idk. A bad code returns to the menu, while a code the
 * relay made joins as a client. Spawned players get the chosen class, an owner by client id and a
 * spawn point.
 */
using System.Linq;
using System.Threading.Tasks;
using Unity.Multiplayer.Samples.Utilities.ClientAuthority;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Relay;
using UnityEngine;
using Xunit;

public class NetworkTests : GameTest
{
    [Fact]
    public void HostMakesARelayCodeAndLoadsTheMap()
    {
        Run("click Host");
        Assert.True(Shown("Loading") && !Shown("MenuUI"));
        Run("wait 10");
        Assert.Equal("Map_idk", Engine.sceneName);
        Assert.True(NetworkManager.Singleton.IsHost && Shown("LoadingBar"));
        Assert.Equal(6, Level_Controller.singleton.roomCode.Length);
        Assert.Equal(16, Find<UnityTransport>().RelayData.connectionData.Length);
    }

    [Theory]
    [InlineData("")]
    [InlineData("NOPE42")]
    public void ABadCodeBringsTheMenuBackAndAHostsCodeJoins(string code)
    {
        Run("type JoinCode " + code, "click Join", "wait 5");
        Assert.True(Shown("MenuUI") && !Shown("Loading"));
        Assert.Contains("Join code not found", log.ToString());
        RelayService relay = RelayService.Instance;
        // Task.Run keeps the relay calls off this thread, whose synchronization context is the
        // engine's loop. Awaiting here and blocking on Result would wait for continuations that
        // only run during Frame.
        code = Task.Run(async () => await relay.GetJoinCodeAsync((await relay.CreateAllocationAsync(4)).AllocationId)).Result;
        Run("type JoinCode " + code, "click Join", "wait 10");
        Assert.Equal("Map_idk", Engine.sceneName);
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
    }

    [Fact]
    public void SpawnPlacesTheChosenClassAtASafePointOwnedHere()
    {
        UserSettings.singleton.ChangePlayerClass(2);
        Run("click Host", "wait 10");
        Assert.True(InGameNetwork.singleton.GetComponent<NetworkObject>().IsSpawned);
        Run("click Spawn");
        Assert.True(!Shown("Lobby") && !Shown("MenuCamera") && Text("RoomCode") == ServicesSetup.joinCode);
        Movement_Controller mc = Player();
        Assert.True(mc.IsOwner && mc.GetComponent<ClientNetworkTransform>().CanCommitToTransform);
        Assert.Equal("Player_Weabo", mc.transform.root.name);
        // The player is still at the origin three frames after spawning and must stand on a spawn
        // point three frames later.
        Run("wait 3");
        Assert.Equal(Vector3.zero, mc.transform.position);
        Run("wait 3");
        Assert.Contains(InGameManager.singleton.spawnPoints, p => p.position == mc.transform.position);
    }

    [Fact]
    public void OthersPlayersAreNotOwnedAndCrowdedPointsGiveTheFarthest()
    {
        Run("click Host", "wait 10");
        Transform[] points = InGameManager.singleton.spawnPoints;
        // Each point gets one other player at 3, 8 and 5 units, so the safe point is the one whose
        // nearest player is farthest: points[1], at 8.
        float[] distances = { 3, 8, 5 };
        for (int i = 0; i < points.Length; i++)
        {
            // Client id 7 differs from the host's id 0, so this player belongs to someone else,
            // and its controller, camera and listener must stay off.
            InGameNetwork.singleton.SpawnPlayer(7);
            Run("wait");
            Movement_Controller other = Object.FindObjectsOfType<Movement_Controller>().Last();
            other.transform.position = points[i].position + new Vector3(-distances[i], 0, 0);
            Assert.False(other.IsOwner || other.enabled || other.GetComponent<ClientNetworkTransform>().CanCommitToTransform);
            Camera_Controller cc = Object.FindObjectsOfType<Camera_Controller>().Last();
            Assert.False(cc.enabled || cc.camera.enabled || cc.GetComponent<AudioListener>().enabled);
        }
        Assert.Same(points[1], InGameNetwork.singleton.FindSafeSpawnPoint());
    }
}
