/*
 * Keeps a single scene manager and has the server or host create and spawn the network object when
 * none exists. A menu button then spawns the local player and swaps the lobby view for the room
 * code.
 */
using TMPro;
using UnityEngine;
using Unity.Netcode;

public class InGameManager : MonoBehaviour
{
    UserSettings settings;
    [SerializeField] GameObject menu; //Currently a lobby screen
    [SerializeField] GameObject menuCamera;

    [SerializeField] TMP_Text roomCode;

    #region NETWORKING
    [SerializeField] GameObject networkPrefab;
    [SerializeField] public GameObject[] playerPrefabs;
    [SerializeField] public Transform[] spawnPoints;
    #endregion

    public static InGameManager singleton;
    // Start is called before the first frame update
    void Start()
    {
        // A later copy destroys itself, so singleton stays the first instance.
        if (singleton != null)
        {
            Destroy(gameObject);
            return;
        }

        singleton = this;
        settings = UserSettings.singleton;

        // Skips creating the network object if one already exists.
        if (InGameNetwork.singleton != null)
            return;

        if (NetworkManager.Singleton.IsServer || NetworkManager.Singleton.IsHost)
        {
            GameObject network = Instantiate(networkPrefab);
            // Spawn(false) spawns it without tying it to destruction of the scene.
            network.GetComponent<InGameNetwork>().GetComponent<NetworkObject>().Spawn(false);
        }
    }

    /// <summary>
    /// Called by the button on the start room
    /// </summary>
    public void SpawnPlayer()
    {
        InGameNetwork.singleton.SpawnPlayer(NetworkManager.Singleton.LocalClientId);
        // The player spawn is already requested above; a missing UI reference here only logs a
        // message.
        try
        {
            menuCamera.SetActive(false);

            menu.SetActive(false);

            roomCode.gameObject.SetActive(true);
            roomCode.text = Level_Controller.singleton.roomCode;
        }
        catch
        {
            Debug.Log("MissingReference -- InGameManager");
        }
    }
}
