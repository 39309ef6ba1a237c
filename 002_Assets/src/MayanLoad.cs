/*
 * Shows a loading screen while a scene loads additively, then offers a Continue button. Start
 * loads LevelToLoad and, once it finishes, hides the bar and wires Continue; until then Update
 * copies the load progress into the bar. Continue turns off the game's modal UI, destroys this
 * loader once and triggers the bet reminder.
 */
using System;
using System.Collections;
using UnityEngine;

public class MayanLoad : MonoBehaviour {
	public Camera LoadingCamera;
	public GameObject Content;
    public int LevelToLoad;
    public tk2dUIProgressBar Progress;
    public tk2dUIItem ContinueButton;
    public Material BGOverride;
    public GameObject BG;
    
    AsyncOperation Async;
    
    bool registered = false;

    IEnumerator Start()
    {
        ContinueButton.gameObject.SetActive(false);
        Async = Application.LoadLevelAdditiveAsync(LevelToLoad);
        yield return Async;
        Debug.Log("Loaded");
        ContinueButton.gameObject.SetActive(true);
        ContinueButton.OnClick += ContinueButton_OnClick;
        Progress.gameObject.SetActive(false);
    }
    
    void ContinueButton_OnClick()
    {
        Debug.Log("Destroying!");
        GameLogic logic = (GameLogic)GameObject.FindObjectOfType(typeof(GameLogic));
        logic.UI.Modal = ModalMode.Off;
        // registered makes the destroy and the bet reminder run once, even if Continue fires again
        // before the object is gone.
        if (!registered)
        {
            GameObject.Destroy(gameObject);
            registered = true;
            logic.LoadingBetReminder();
        }

        Content.SetActive(false);       
    }

	void Update () {
        if(Async != null)
        {
            if(Async.progress < 1.0f)
            {
                Progress.Value = Async.progress;
            }
        }
    }
}
