/*
 * Spawns networked player objects on the server and chooses where they appear. A client calls
 * SpawnPlayer, which sends its chosen class to the server RPC. The server picks a point with
 * FindSafeSpawnPoint, instantiates that class's prefab, gives the client ownership and sends the
 * position through the player's client RPC. A spawn point counts as safe when no collider on
 * spawnCheckMask lies within spawnCheckRadius.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class InGameNetwork : NetworkBehaviour
{
    public static InGameNetwork singleton;
    public float spawnCheckRadius = 10;
    public LayerMask spawnCheckMask;

    void Start()
    {
        if (singleton)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            singleton = this;
        }
    }

    public void SpawnPlayer(ulong clientId)
    {
        SpawnPlayer_ServerRpc(clientId, (int)UserSettings.singleton.playerClass);
    }
    /// <summary>
    /// RequireOwnership false lets any client invoke this, since the caller does not own this
    /// shared object.
    /// </summary>
    [ServerRpc(RequireOwnership = false)] 
    private void SpawnPlayer_ServerRpc(ulong clientId, int playerClass)
    {
        Transform spawnPoint = FindSafeSpawnPoint();
        GameObject player = Instantiate(InGameManager.singleton.playerPrefabs[playerClass],
        Vector3.zero,Quaternion.identity);
        // The player is spawned at the origin, and the real position arrives through
        // SpawnInit_ClientRpc after ownership is assigned.
        player.GetComponent<NetworkObject>().SpawnWithOwnership(clientId);
        player.GetComponent<Player_Handler>().SpawnInit_ClientRpc(spawnPoint.position);

    }

    public Transform FindSafeSpawnPoint()
    {
        Transform farthestPoint = null;
        float maxDistance = 0f;
        List<Transform> safePoints = new List<Transform>();

        foreach (var point in InGameManager.singleton.spawnPoints)
        {
            if (!IsSafeSpawnPoint(point.position))
            {
                float distance = DistanceFromEnemies(point.position);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    farthestPoint = point;
                }
            }
            else
            {
                safePoints.Add(point);
            }
        }
        // Any free point wins, chosen at random. Otherwise the occupied point whose nearest
        // collider is farthest away is used, and with no spawn points the result is null.
        if (safePoints.Count > 0)
        {
            return safePoints[UnityEngine.Random.Range(0,safePoints.Count)];
        }
        return farthestPoint;
    }
    bool IsSafeSpawnPoint(Vector3 spawnPoint)
    {
        return Physics.OverlapSphere(spawnPoint, spawnCheckRadius, spawnCheckMask).Length == 0;
    }

    float DistanceFromEnemies(Vector3 point)
    {
        float minDistance = Mathf.Infinity;
        Collider[] colliders = Physics.OverlapSphere(point, spawnCheckRadius, spawnCheckMask);

        foreach (var col in colliders)
        {
            float distance = Vector3.Distance(point, col.transform.position);
            if (distance <minDistance)
            {
                minDistance = distance;
            }
        }
        return minDistance;
    }
}
