/*
 * Shows a card that turns over by tweening its z position and y rotation with HOTween, switching
 * front and back assets at the turn's midpoint, or turns over at once. SetCard picks suit sprites
 * and value text colour from a CardSuit. FaceUp records the requested side as soon as FlipTo is
 * called, before any animation ends.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

public class PlayingCard : MonoBehaviour {

	public tk2dSprite[] Suits;
	public tk2dTextMesh ValueText;
	public tk2dSprite FrontBG;
	public tk2dSprite BackBG;
	public Color BlackColor;
	public Color RedColor;
	private string Value;
	private CardSuit Suit;
	public bool FaceUp = true;

	/// <summary>
	/// With speed s, the animation lifts the card 100 units in z during 0 to s, rotates from s to
	/// 2s, drops it back from 2s to 3s, and fires the callback at 4s. The instant path never calls
	/// callback.
	/// </summary>
	public void FlipTo(bool faceup, Action callback, bool instant = false, float speed = 0.5f) {
		if(!instant) {
			float z = transform.position.z;
			foreach(var suit in Suits){
				// Suits are drawn above other sprites during the flip and set back to order 0 at
				// the end.
				suit.SortingOrder = 1;
			}
			Sequence s = new Sequence();
			s.Insert(0f, HOTween.To(transform, speed,
				new TweenParms().Prop("position", new Vector3(transform.position.x, transform.position.y, z - 100)).Ease(EaseType.EaseInSine)));
			// The angle is measured in degrees between +x and the card's negated raised position
			// with y zeroed.
			Vector3 tmp1 = -new Vector3(transform.position.x, transform.position.y, z - 100);
			tmp1.y = 0;
			float angle = Vector3.Angle(tmp1, new Vector3(1,0,0));
			// The first rotation phase gets the share of the turn before the swap; for example,
			// angle 90 at speed 0.5 gives 0.25s, leaving 0.25s for the rest.
			float first = (faceup ? angle : 180 - angle) / 360 * speed * 2;
			s.Append(HOTween.To(transform, first, new TweenParms().Prop("localRotation", new Vector3(0,180 + angle,0)).Ease(EaseType.EaseInSine)));
			s.AppendCallback(() => ToggleAssets(faceup));
			// The animation ends at 360 for face up and 180 for face down; the instant path uses 0
			// and 180.
			s.Append(HOTween.To(transform, speed - first, new TweenParms().Prop("localRotation", new Vector3(0, faceup ? 360 : 180, 0)).Ease(EaseType.EaseOutSine)));
			s.Insert(speed * 2, HOTween.To(transform, speed, new TweenParms().Prop("position", new Vector3(transform.position.x, transform.position.y, z)).Ease(EaseType.EaseOutSine)));
			s.InsertCallback(speed * 4, () => {
				foreach(var suit in Suits){
					suit.SortingOrder = 0;
				}
				callback();
			});
			s.Play();
			SlotsAudioManager.Instance.PlaySound("CardFlip", SlotLoader.LatestMachine);
		} else {
			transform.localRotation = Quaternion.Euler(0, faceup ? 0 : 180, 0);
			ToggleAssets(faceup);
		}
		FaceUp = faceup;
	}

	/// <summary>
	/// The visible background takes the hidden one's colour, so a tint such as a dimmed reveal
	/// carries across the flip; face-up suits take that same colour.
	/// </summary>
	public void ToggleAssets(bool faceup) {
		BackBG.gameObject.SetActive(!faceup);
		FrontBG.gameObject.SetActive(faceup);
		if(faceup) {
			FrontBG.color = BackBG.color;
		} else {
			BackBG.color = FrontBG.color;
		}
		foreach(var suit in Suits){
			suit.gameObject.SetActive(faceup);
			if(faceup){
				suit.color = BackBG.color;
			}
		}
		if(ValueText != null) {
			ValueText.gameObject.SetActive(faceup);
		}
	}

	/// <summary>
	/// Clubs and spades get black text, hearts and diamonds get red; any other suit value leaves
	/// sprites and colour unchanged.
	/// </summary>
	public void SetCard(string value, CardSuit suit) {
		Value = value;
		Suit = suit;
		if(ValueText != null) {
			ValueText.text = value;
		}
		foreach(var s in Suits) {
			switch(suit){
				case CardSuit.Club:
					s.SetSprite("card_club");
					if(ValueText != null) {
						ValueText.color = BlackColor;
					}
					break;
				case CardSuit.Spade:
					s.SetSprite("card_spade");
					if(ValueText != null) {
						ValueText.color = BlackColor;
					}
					break;
				case CardSuit.Heart:
					s.SetSprite("card_heart");
					if(ValueText != null) {
						ValueText.color = RedColor;
					}
					break;
				case CardSuit.Diamond:
					s.SetSprite("card_diamond");
					if(ValueText != null) {
						ValueText.color = RedColor;
					}
					break;
			}
		}
		if(ValueText != null) {
			ValueText.Commit();
		}
	}
}
