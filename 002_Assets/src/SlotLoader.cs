/*
 * Loads the slot machine chosen by the LoadTarget left in the scene and hands it the prefabs held
 * here. Start fills the bar to half, sets the theme, records the machine name and clears any
 * earlier static loader. It then calls End with a prefab from Resources, or Download, which
 * fetches an asset bundle and then calls End. End fills the bar, destroys the target and this
 * loader, builds the machine and may queue the tournament introduction. A missing target, bundle
 * or machine sends the player back to a lobby scene.
 */
using System;
using System.Collections;
using Engine;
using UnityEngine;

public class SlotLoader : MonoBehaviour {
    public LoadingBar Progress;
    public Camera LoadCam;
    public static AssetBundleLoader LatestLoader;
    public static string LatestMachine;
    public ScreenBehavior DoubleOrNothingPrefab;
    public GameObject ReelPrefab;

    private IEnumerator Start() {
        StatsManager.Instance.QuickEvent("MachineLoad_Started");

        LoadCam.transparencySortMode = TransparencySortMode.Orthographic;

        // Without a LoadTarget there is no machine name or load type, so nothing can be loaded.
        var target = (LoadTarget)FindObjectOfType(typeof(LoadTarget));
        if (target == null) {
            StatsManager.Instance.QuickEvent("MachineLoad_CouldNotFindTarget");
            Application.LoadLevel("LobbyLoader");
            yield break;
        }

        Progress.Value = 0;

        AdManager.Instance.TriggerAdHook("slot_machine_load");

        // Waiting on the tween holds the load until the bar reaches 0.5, half a second later.
        yield return Holoville.HOTween.HOTween.To(
            Progress,
            0.5f,
            new Holoville.HOTween.TweenParms().Prop(
                "Value",
                0.5f)
        ).WaitForCompletion();

        // Only ChineseGarden gets FarEast; every other name, including unknown ones, gets Mayan.
        if (target.MachineName == "ChineseGarden") {
            UserManager.Instance.CurrentTheme = "FarEast";
        } else {
            UserManager.Instance.CurrentTheme = "Mayan";
        }
        LatestMachine = target.MachineName;
        StatsManager.Instance.FTUEMilestone("ftue_load_" + target.MachineName);

        if (LatestLoader != null) {
            LatestLoader.Cleanup();
            LatestLoader = null;
        }

        // Any LoadType other than exactly "Local" takes the download path.
        if (target.LoadType == "Local") {
            var prefab = Resources.Load(target.MachineName + "Machine") as GameObject;
            if (prefab != null) {
                StartCoroutine(End(prefab));
            } else {
                Application.LoadLevel("LobbyLoader");
            }
        } else {
            StartCoroutine(Download(target));
        }
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.LoadLevel("Lobby1");
        }
    }

    IEnumerator End(GameObject instantiateTarget) {
        StatsManager.Instance.QuickEvent("MachineLoad_Completing");

        // Stops any tween still running on Progress so it can't fight the final one to 1.
        Holoville.HOTween.HOTween.Kill(Progress);
        yield return StartCoroutine(
            Holoville.HOTween.HOTween.To(
                Progress,
                0.5f,
                new Holoville.HOTween.TweenParms().Prop(
                    "Value",
                    1)
            ).WaitForCompletion()
        );

        var target = (LoadTarget)FindObjectOfType(typeof(LoadTarget));
        Destroy(target.gameObject);
        Destroy(gameObject);
        GameLogic logic = Instantiate(instantiateTarget).GetComponentInChildren<GameLogic>();
        logic.DoubleOrNothingPrefab = DoubleOrNothingPrefab;
        logic.ReelPrefab = ReelPrefab;


        bool hasSeenHelp = UserManager.Instance.User.HasViewedHelpForMachine( target.MachineName );
        UILogic UI = (UILogic)FindObjectOfType(typeof(UILogic));
        bool seenTournamentIntroDialogFlag = UserManager.Instance.User.HasFlag("SeenTournamentIntroDialog");
        // The flag is set before the dialog is built, so each user sees the introduction at most
        // once.
        if( UserManager.Instance.GetExperiment("Tournaments") == 1 && !seenTournamentIntroDialogFlag ) {
            
            UserManager.Instance.User.SetFlag("SeenTournamentIntroDialog");
            TournamentIntroDialog TournamentIntroDialog = UI.DialogManager.CreateDialog<TournamentIntroDialog>("TournamentIntroDialog");
            TournamentIntroDialog.Init();
            UI.DialogManager.Queue(TournamentIntroDialog);
        }

        StatsManager.Instance.QuickEvent("MachineLoad_Instantiated");
    }

    IEnumerator Download(LoadTarget target) {
        var loader = new AssetBundleLoader();
        // The Bundles experiment value is passed in to pick the bundle.
        var bundle = UserManager.Instance.User.LastBundleConfig.GetBundle(target.MachineName,UserManager.Instance.GetExperiment("Bundles"));
        Debug.Log("Downloading: " + target.MachineName);
        if( bundle == null ) {
            Application.LoadLevel("Lobby1"); // default to Lobby1 on fail so we don't hit a black screen
            yield return null;
            yield break;
        }

        var url = AssetBundleManager.GetBundleUrl(bundle);

        yield return StartCoroutine(loader.LoadBundle(url, bundle.Version, target.MachineName + "Machine"));

        // If the bundle yields no Machine, End is skipped.
        if (loader.Machine != null) {
            StartCoroutine(End(loader.Machine as GameObject));
        } else {
            Application.LoadLevel("LobbyLoader");
        }
    }
}
