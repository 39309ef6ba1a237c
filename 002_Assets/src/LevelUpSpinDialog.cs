/*
 * Level-up popup that shows the new level and a spin count, with an OK button and a button to go
 * to the wheel. Init starts the dialog at zero scale, tweens it to full size over 0.5 s, fills
 * both numbers and plays the level-up sound. Both buttons go through CloseDialog, which raises
 * OnClose once and clears it; the spin button then raises OnGotoWheel.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class LevelUpSpinDialog : DialogView {
	public tk2dTextMesh LevelText;
	public tk2dTextMesh SpinText;

	public tk2dUIItem OkButton;
	public tk2dUIItem SpinButton;

	public Action OnClose { get; set; }
	public Action OnGotoWheel { get; set; }

	public void Init(int level, int spins){
		gameObject.transform.localScale= Vector3.zero;
		HOTween.To(gameObject.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1f,1f,1f)));

		LevelText.text = level.ToString();
		SpinText.text = spins.ToString();

		SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip, 1.0f, 0.0f, -1f);
	}

	private void Start () {
		if(OkButton != null){
			OkButton.OnClick += CloseDialog;
		}

		if(SpinButton != null){
			SpinButton.OnClick += OnSpinClick;
		}
	}

	private void OnSpinClick(){
		CloseDialog();

		if(OnGotoWheel != null){
			OnGotoWheel();
		}
	}

	private void CloseDialog(){
		Close();

		if(OnClose != null){
			OnClose();
		}

		OnClose = null;
	}
}
