/*
 * Card version of the pick round: each item carries a PlayingCard, and a pick flips it face up to
 * show either a credit amount with a random winning sprite or the end sprite. FlippedCards stops a
 * card from being picked twice and tells DisplayHidden which cards remain. It is only created in
 * Reset, so Reset must run before the first pick or reveal. Both the main text and its shadow copy
 * always show the same total.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;

public class PickRandomCardBonusView : PickRandomBonusView {

	/// <summary>
	/// One name is chosen at random for each revealed or winning card's first suit sprite.
	/// </summary>
	public string[] WinningSpriteNames;
	public tk2dTextMesh WinningTextShadow;

	private List<PlayingCard> FlippedCards;

	public string EndSprite;

	/// <summary>
	/// Prefabs cloned on each credit pick and parented to the card; the prefab's world position is
	/// reused as the clone's local position.
	/// </summary>
	public GameObject[] VFX;

	/// <summary>
	/// Unlike Reset, this leaves card faces and FlippedCards as they are.
	/// </summary>
	public override void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings) {
		FailImages = new List<GameObject>();
		
		Winnings = winnings;
		NonWinnings = nonWinnings;
		done = false;
		ready = true;
		foreach (tk2dUIItem item in Items) {
			item.gameObject.SetActive(true);
		}
		
		TempAssets = new List<GameObject>();
		WinSoFar = 0;
		WinningText.text = "Winnings: 0";
		WinningText.Commit();
		WinningTextShadow.text = "Winnings: 0";
		WinningTextShadow.Commit();
	}

	protected override void Picked(tk2dUIItem item) {
		var card = item.GetComponent<PlayingCard>();
		if (ready && !done && !FlippedCards.Contains(card)) {
			var wintext = item.GetComponentInChildren<tk2dTextMesh>();
			// Only the first suit sprite is changed; hiding it here keeps it unseen until the
			// flip's midpoint, when ToggleAssets shows all suits again.
			var suit = card.Suits[0];
			ready = false;
			Resource currentWinnings = Winnings.Dequeue();

			if(currentWinnings.Name == "Credits") {
				wintext.text = Util.CreditFormat(currentWinnings.Count);
				// The int overload of Random.Range excludes its max, so every index from 0 to
				// Length-1 can be chosen.
				suit.SetSprite(WinningSpriteNames[Random.Range(0, WinningSpriteNames.Length)]);
				suit.gameObject.SetActive(false);
				SlotsAudioManager.Instance.PlaySound("GetCoin", MachineName, 1);
				WinSoFar += currentWinnings.Count;
				if(VFX != null) {
					foreach(var vfx in VFX) {
						var pos = vfx.transform.position;
						var effect = (GameObject)GameObject.Instantiate(vfx);
						effect.transform.parent = card.transform;
						effect.transform.localPosition = pos;
					}
				}
			} else if(currentWinnings.Name == "EndBonus") {
				suit.SetSprite(EndSprite);
				suit.gameObject.SetActive(false);
				wintext.text = "";
				SlotsAudioManager.Instance.PlaySound("GetFail", MachineName, 1);
			}
			wintext.Commit();

			// Picks unlock and the totals update only when the flip callback fires, 2s later at
			// the default speed.
			card.FlipTo(true, () => {
				ready = true;
				WinningText.text = "Winnings: " + Util.CreditFormat(WinSoFar, false, false);
				WinningText.Commit();
				WinningTextShadow.text = "Winnings: " + Util.CreditFormat(WinSoFar, false, false);
				WinningTextShadow.Commit();

			});
			FlippedCards.Add(card);

			if(Winnings.Count == 0) {
				StartCoroutine(CompletionAnimation());
			}
		}
	}

	/// <summary>
	/// Unflipped cards are dimmed, given a NonWinnings amount and a random winning sprite, and
	/// flipped with the animation.
	/// </summary>
	protected override void DisplayHidden() {
		foreach (var item in Items) {
			var card = item.GetComponent<PlayingCard>();
			if(!FlippedCards.Contains(card)) {
				var wintext = item.GetComponentInChildren<tk2dTextMesh>();
				var suit = card.Suits[0];
				foreach(var s in item.GetComponentsInChildren<tk2dSprite>()){
					s.color = new Color(1,1,1,0.5f);
				}

				Resource currentWinnings = NonWinnings.Dequeue();
				wintext.text = Util.CreditFormat(currentWinnings.Count);
				wintext.Commit();

				suit.SetSprite(WinningSpriteNames[Random.Range(0, WinningSpriteNames.Length)]);
				suit.gameObject.SetActive(false);

				card.FlipTo(true, () => {}, false, 0.5f);
				FlippedCards.Add(card);
			}
		}
	}
	
	/// <summary>
	/// Timing: 1s, reveal, 5s, then the dialog, 3s, then OnComplete.
	/// </summary>
	protected override IEnumerator CompletionAnimation()
	{
		done = true;
		ready = false;
		
		yield return new WaitForSeconds(1f);
		
		DisplayHidden();

		yield return new WaitForSeconds(5f);
		GameLogic.DisplayFreeSpinDialog(WinSoFar);

		yield return new WaitForSeconds(3f);

		RaiseComplete();
		yield return null;
	}

	/// <summary>
	/// Restores full opacity, turns every card face down at once, and starts a fresh FlippedCards
	/// list.
	/// </summary>
	public override void Reset() {
		foreach (var item in Items) {
			var suits = item.GetComponentsInChildren<tk2dSprite>();
			foreach(var s in suits) {
				s.color = new Color(1,1,1,1);
			}
			item.GetComponent<PlayingCard>().FlipTo(false, () => {}, true, 0.5f);
		}

		WinningText.text = "Winnings: 0";
		WinningText.Commit();
		WinningTextShadow.text = "Winnings: 0";
		WinningTextShadow.Commit();
		FlippedCards = new List<PlayingCard>();
	}
}
