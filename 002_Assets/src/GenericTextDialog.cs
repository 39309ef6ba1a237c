/*
 * A text dialog with a close button, an optional action button and an optional X button, each
 * ending in Trigger. Init stores the callbacks for this opening. When no action is given, it hides
 * the action button and centres the close button. Trigger closes the dialog and runs the click's
 * own callback, then the public OnClose or OnAction hook. It then clears OnClose and both stored
 * callbacks.
 */
using System;
using UnityEngine;

public class GenericTextDialog : DialogView {
	public GameObject HeaderImage;
	public tk2dTextMesh BodyText;
	public tk2dUIItem CloseButton;
	public tk2dUIItem ActionButton;
	public tk2dUIItem XButton;
	public AudioSource AchievementSound;

	private Action ClickClose;
	private Action ClickAction;

	public Action OnClose;
	public Action OnAction;

	// Use this for initialization
	void Start () {
		if(XButton != null){
			XButton.OnClick += XButton_Click;	
		}

		CloseButton.OnClick += CloseButton_Click;
		ActionButton.OnClick += ActionButton_Click;
	}

	public void Init(string text, Action onAction, Action onClose = null, bool showHeader = true, bool playSound = true, bool showXButton = false) {
		if(HeaderImage != null){
			HeaderImage.SetActive(showHeader);
		}
		if(XButton != null){
			XButton.gameObject.SetActive(showXButton);
		}

		if(!playSound){
			if(AchievementSound != null){
				AchievementSound.Stop();
			}
		}

		BodyText.text = text;

		var hasAction = (onAction != null);
		ActionButton.gameObject.SetActive(hasAction);

		var closeButtonTransform = CloseButton.transform.localPosition;
		if(hasAction){
			ClickAction += onAction;
			// With an action button beside it, the close button sits at x = -87; when it is alone,
			// it is centred at 0.
			closeButtonTransform.x = -87;
		} else {
			closeButtonTransform.x = 0;
		}

		if(onClose != null){
			ClickClose += onClose;
		}
		CloseButton.transform.localPosition = closeButtonTransform;

		BodyText.Commit();
	}

	private void XButton_Click(){
		Trigger(null, false);
	}

	private void CloseButton_Click(){
		Trigger(ClickClose, false);
	}

	private void ActionButton_Click(){
		Trigger(ClickAction, true);
	}

	private void Trigger(System.Action action, bool actionClick){
		Close();

		if(action != null)
			action();

		// X and close clicks both pass false, so both fire OnClose; only the action button fires
		// OnAction.
		if(!actionClick){
			if(OnClose != null)
				OnClose();
		} else {
			if(OnAction != null)
				OnAction();
		}

		OnClose = null;
		ClickAction = null;
		ClickClose = null;
	}
}
