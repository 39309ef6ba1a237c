/*
 * Animates a side marker when the user manager reports quest progress or a quest reminder: the
 * new-achievement sprite for reminders and the progress sprite otherwise, sliding back and forth
 * and then hiding.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

public class QuestButton : MonoBehaviour {

	public GameObject		Star;
	public tk2dSprite 		Doinker;
	public GameObject		Particles;

	// Use this for initialization
	void Awake() {
		// Subscribed in Awake and removed in OnDestroy, so a destroyed button stops receiving
		// these events.
		UserManager.Instance.QuestCompleteReminder += Instance_QuestComplete;
		UserManager.Instance.QuestProgress += new Action<Achievement>(Instance_QuestProgress);
		Doinker.gameObject.SetActive(false);
	}

	private void Instance_QuestProgress(Achievement obj) {
		ShowDoinker(false); // not a reg quest, but we will show progress!
	}

	private void Instance_QuestComplete() {
		ShowDoinker(true);
	}

	private void ShowDoinker(bool NewAchievement)
	{
		Doinker.gameObject.SetActive(true);
		if (NewAchievement)
			Doinker.SetSprite("boinker_newachievement_side");
		else
			Doinker.SetSprite("boinker_progress_side");

		// Kills any running tween first so a repeat call restarts from the start position; eight
		// yoyo loops of 0.5 s run for 4 s before the marker hides.
		HOTween.Kill(Doinker.transform);
		Doinker.transform.localPosition = new Vector3(78.50485f, -2.028732f, 0);
		HOTween.To(Doinker.transform, .5f, new TweenParms().Prop("localPosition", new Vector3(113.2014f, -2.028732f, 0)).
			Loops(8, LoopType.Yoyo).
			OnComplete(() => { Doinker.gameObject.SetActive(false); }));
	}

	void OnDestroy() {
		UserManager.Instance.QuestCompleteReminder -= Instance_QuestComplete;
		UserManager.Instance.QuestProgress -= Instance_QuestProgress;	
	}
}
