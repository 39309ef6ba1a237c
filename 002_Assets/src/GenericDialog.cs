/*
 * A tk2d dialog that shows a title, a body text and buttons, and grows its background to fit the
 * text. Init has to run before the dialog is used. It sets both texts and measures their rendered
 * height, then resizes the background and shifts the title, the X button and the action button to
 * match how much the body grew. Start wires both buttons to Trigger. Trigger closes the dialog,
 * runs the stored callback only for the action button, then clears that callback.
 */
using System;
using UnityEngine;

public class GenericDialog : DialogView {
	public tk2dSlicedSprite Background;

	public tk2dTextMesh TitleText;
	public tk2dTextMesh BodyText;

	public tk2dUIItem ActionButton;
	public tk2dUIItem XButton;

	/// <summary>
	/// Background width applied on every Init; only the height is computed from the text.
	/// </summary>
	private float DefaultWidth = 583;
	private float DefaultHeight = 250;
	private float TitleOffset = 20;

	/// <summary>
	/// Fixed extra height added on top of the measured text height when sizing the background.
	/// </summary>
	private float PaddingHeight = 150;

	private Action ClickAction;

	// Use this for initialization
	void Start () {
		XButton.OnClick += XButton_Click;
		ActionButton.OnClick += ActionButton_Click;
	}

	public void Init(string title, string text, System.Action onAction, bool showXButton = false) {
		var paddingHeight = PaddingHeight;
		var titleOffset = 0f;
		// Body height before the new text is committed; the growth after Commit decides how far
		// the title and buttons move.
		var preAdjTextBounds = BodyText.GetComponent<Renderer>().bounds.size.y;
		
		TitleText.text = title;
		BodyText.text = text;

		if(title != string.Empty){
			titleOffset += TitleOffset;
		}

		TitleText.Commit();
		BodyText.Commit();
		
		// A known 100x100 size lets the renderer bounds give the ratio between dimensions and
		// world units. For example, if 100 units render 50 world units tall, hMulti is 2 and the
		// text heights are doubled into background units.
		Background.dimensions = new Vector2(100, 100);
		var wScale = Background.GetComponent<Renderer>().bounds.size.x;
		var wMulti = 100 / wScale;

		var hScale = Background.GetComponent<Renderer>().bounds.size.y;
		var hMulti = 100 / hScale;

		var titleHeight = TitleText.GetComponent<Renderer>().bounds.size.y;
		var bodyHeight = BodyText.GetComponent<Renderer>().bounds.size.y;
		
		var sizeRaw = titleHeight + bodyHeight;
		var textHeight = sizeRaw * hMulti;
		
		var dHeight = paddingHeight + titleOffset + textHeight;

		Background.dimensions = new Vector2(DefaultWidth, dHeight);		
		// Half the body's growth plus the title height. The title and X button move up by it and
		// the action button moves down; dividing by lossyScale.y turns this world distance into
		// local units.
		var trans = (bodyHeight - preAdjTextBounds) * 0.5f + titleHeight;
		var buttonTrans = (bodyHeight - preAdjTextBounds) * 0.5f + titleHeight;
		
		TitleText.transform.localPosition = new Vector3(TitleText.transform.localPosition.x, TitleText.transform.localPosition.y + trans * (1 / (TitleText.transform.lossyScale.y)), TitleText.transform.localPosition.z);
		BodyText.transform.localPosition = new Vector3(BodyText.transform.localPosition.x, BodyText.transform.localPosition.y - titleOffset, BodyText.transform.localPosition.z);

		XButton.transform.localPosition = new Vector3(XButton.transform.localPosition.x, XButton.transform.localPosition.y + trans * (1 / (XButton.transform.lossyScale.y)), XButton.transform.localPosition.z);
		ActionButton.transform.localPosition = new Vector3(ActionButton.transform.localPosition.x, ActionButton.transform.localPosition.y - buttonTrans * (1 / (ActionButton.transform.lossyScale.y)), ActionButton.transform.localPosition.z);

		if(onAction != null){
			ClickAction += onAction;
		}

		XButton.gameObject.SetActive(showXButton);
	}

	private void XButton_Click(){
		Trigger(null, false);
	}

	private void ActionButton_Click(){
		Trigger(ClickAction, true);
	}

	private void Trigger(System.Action action, bool actionClick){
		Close();

		if(action != null)
			action();

		ClickAction = null;
	}
}
