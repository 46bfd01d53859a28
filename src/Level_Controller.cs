/*
 * Keeps one persistent object that remembers the room code and game mode, and loads scenes
 * asynchronously while exposing progress in progressValue for loading bars. When a relay is joined
 * it stores the join code and loads the game map, and menus call LoadScene for other scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Level_Controller : MonoBehaviour
{
    public static Level_Controller singleton;
    public string roomCode;
    public GameModes gameMode;

    public float progressValue;

    void Awake()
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
        // The handler is subscribed only after the duplicate check, so a destroyed copy never adds
        // a handler to the static event.
        ServicesSetup.OnRelayJoined += ServicesSetup_OnRelayJoined;
        DontDestroyOnLoad(gameObject);
    }

    public void GetGamemode(int index)
    {
        gameMode = (GameModes)index;
        Debug.Log(System.Enum.GetName(typeof(GameModes),gameMode));
    }

    private void ServicesSetup_OnRelayJoined(string joinCode)
    {
        roomCode = joinCode;
        Debug.Log(joinCode);
        StartCoroutine(LoadLevelRoutine("Map_idk"));
    }

    public void LoadScene(string sceneName)
    {
        StartCoroutine(LoadLevelRoutine(sceneName));
    }

    IEnumerator LoadLevelRoutine(int levelToLoad)
    {
        var loadOperation = SceneManager.LoadSceneAsync(levelToLoad);
        while(!loadOperation.isDone)
        {
            // The loading bar reads this each frame, and it is reset to 0 once the load completes
            // so the next load starts from empty.
            progressValue = Mathf.Clamp01(loadOperation.progress);
            yield return null;
        }
        progressValue = 0;
    }
    IEnumerator LoadLevelRoutine(string levelToLoad)
    {
        var loadOperation = SceneManager.LoadSceneAsync(levelToLoad);
        while(!loadOperation.isDone)
        {
            progressValue = Mathf.Clamp01(loadOperation.progress);
            yield return null;
        }
        progressValue = 0;
    }
}
