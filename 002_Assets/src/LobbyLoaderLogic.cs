/*
 * Loading-screen controller. On start it hides the UILogic camera if one exists and runs a
 * coroutine that picks the lobby scene and, for standard lobbies, the background prefab, taken
 * either from a remote LobbyLoader or from Resources. Update feeds the progress bar from the
 * remote request while it exists, otherwise from the scene load.
 */
using UnityEngine;
using System.Collections;

public class LobbyLoaderLogic : MonoBehaviour {

	public LoadingBar ProgressBar;
	
	private AsyncOperation	Async;

	public Camera LoadCam;

	private LobbyLoader Loader;

	// Use this for initialization
	void Start () {
		LoadCam.transparencySortMode = TransparencySortMode.Orthographic;

		UILogic logic = (UILogic)FindObjectOfType(typeof(UILogic));
		if (logic != null) {
			logic.Camera.gameObject.SetActive(false);
		}

		StartCoroutine(LoadLobbyAsync());
	}
	
	// Update is called once per frame
	void Update () {
		// Remote download progress takes precedence; Loader is cleared after the download so the
		// scene load's progress takes over.
		if (Loader != null && Loader.Request != null) {
			ProgressBar.Value = Loader.Request.progress;
		} else if (Async != null) {
			ProgressBar.Value = Async.progress;
		}
	}

	IEnumerator LoadLobbyAsync() {
        var lobbyConfig = UserManager.Instance.User.LastBundleConfig.GetLobbyConfig(UserManager.Instance.User.CurrentLobby);
        // Cleared first so a missing lobby config or prefab leaves it null rather than holding a
        // previous lobby's background.
        LobbyLogic.LobbyBG = null;

        if (lobbyConfig != null) {
            // Full and ortho lobbies load their own scenes and skip the background step.
            if (UserManager.Instance.User.LastBundleConfig.IsFullLobby()) {
                Async = Application.LoadLevelAsync("LobbyFull");
                yield break;
            }

            if (UserManager.Instance.User.LastBundleConfig.IsOrthoLobby()) {
                Async = Application.LoadLevelAsync("LobbyOrtho");
                yield break;
            }

            if (lobbyConfig.IsRemote) {
                Loader = new LobbyLoader(lobbyConfig);

                Debug.Log("Attempting to load remote lobby from: " + Loader.GetAssetUrl());

                yield return StartCoroutine(Loader.Load());
                LobbyLogic.LobbyBG = Loader.LobbyBG;
                Loader = null;
            } else {
                string lobbyBgPath = lobbyConfig.Filename;

                if (lobbyBgPath.EndsWith(".unity3d")) {
                    // Strips the 8-character ".unity3d" extension so the name works as a Resources
                    // path.
                    lobbyBgPath = lobbyBgPath.Substring(0, lobbyBgPath.Length - 8);
                }

                Debug.Log("Attempting to load local lobby from: " + lobbyBgPath);

                GameObject backgroundPrefab = (GameObject)Resources.Load(lobbyBgPath);
                if (backgroundPrefab != null) {
                    LobbyLogic.LobbyBG = backgroundPrefab;
                }
            }
        }

	    Async = Application.LoadLevelAsync("Lobby1");
	}
}
