using Unity.Netcode;
using UnityEngine;

public class Player_Handler : NetworkBehaviour
{
    [HideInInspector] public bool isEnabled;
    [SerializeField] GameObject body, camera;
    private Vector3 pos;

    // Start is called before the first frame update
    void Start()
    {
        isEnabled = IsOwner;
    }

    /// <summary>
    /// Reliable so the spawn position reaches every client.
    /// </summary>
    [ClientRpc(Delivery = RpcDelivery.Reliable)]
    public void SpawnInit_ClientRpc(Vector3 _pos)
    {
        pos = _pos;
        Invoke("Spawn", 0.1f); //Wait briefly before spawning to allow the clients to connect, and if the server does its on RPC it will call after the player has already been initialized and skipped init call
    }

    public void Spawn()
    {
        // Every client runs this, but only the owner places its own body.
        if (IsOwner)
        {
            body.GetComponent<Movement_Controller>().Init(pos);
        }
    }
}
