/*
 * Runs a pick-one-item bonus round. Start loads the round's config text from the latest loader's
 * asset bundle, or from Resources if there is no loader, and builds the config, machine and bonus
 * state machine from it; it also hooks every item's click to Picked. InitWinnings supplies two
 * queues of Resource: each pick takes the next winning, places a result object behind the item,
 * and fades the item out. When the winnings queue runs out, CompletionAnimation reveals the
 * unpicked items from the non-winnings queue, shows the free spin dialog with the total, and
 * raises OnComplete. InitWinnings must run before any pick, because it creates the queues and
 * lists that Picked uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using Engine;
using Holoville.HOTween;

public class PickRandomBonusView : BonusView, IBonusView, IPickRandomBonusView
{
	/// <summary>
	/// Clickable pick targets. An item that is still active has not been picked, which is how
	/// DisplayHidden finds the ones to reveal.
	/// </summary>
	public tk2dUIItem[] Items;
	public tk2dTextMesh WinningText;
	public GameObject ResultPrefab;

	protected PickRandomConfig Config;
	protected PickRandomBonusMachine Machine;
	/// <summary>
	/// Uniform scale applied to every result object spawned by Picked.
	/// </summary>
	public float RewardScale;
	public string SuccessSprite;
	public string FailureSprite;
	/// <summary>
	/// Running sum of Credits counts for this round, passed to the free spin dialog at the end.
	/// </summary>
	protected double WinSoFar;
	/// <summary>
	/// Every spawned result object, destroyed by Reset; null after Reset until InitWinnings
	/// recreates it.
	/// </summary>
	protected List<GameObject> TempAssets;

	public event Action OnComplete;
	
	/// <summary>
	/// Set when the last winning is taken, blocking further picks.
	/// </summary>
	protected bool done;
	/// <summary>
	/// False while a pick's fade is running, so only one pick is handled at a time.
	/// </summary>
	protected bool ready;

	/// <summary>
	/// One entry is consumed per pick, so its length is the number of picks allowed.
	/// </summary>
	protected Queue<Resource> Winnings;
	/// <summary>
	/// Needs at least one entry per item still active at reveal time, or Dequeue throws
	/// InvalidOperationException.
	/// </summary>
	protected Queue<Resource> NonWinnings;
	/// <summary>
	/// Result objects for EndBonus picks, pulsed during CompletionAnimation.
	/// </summary>
	protected List<GameObject> FailImages; 
	
	private void Start()
	{
		TextAsset textAsset;
		var experiment = UserManager.Instance.GetExperiment("E3");
		// An experiment value of 1 or 3 selects the asset named ConfigName plus "_b"; any other
		// value selects ConfigName itself.
		if(experiment == 1 || experiment == 3) {
			if(SlotLoader.LatestLoader != null) {
				textAsset = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName + "_b") as TextAsset;
			} else {
				textAsset = Resources.Load(ConfigName + "_b") as TextAsset;
			}
		} else {
			if(SlotLoader.LatestLoader != null) {
				textAsset = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName) as TextAsset;
			} else {
				textAsset = Resources.Load(ConfigName) as TextAsset;
			}
		}
	
		// If neither lookup finds a TextAsset, textAsset is null and reading bytes throws.
		Stream stream = new MemoryStream(textAsset.bytes);
		Config = new PickRandomConfig(stream);
		Machine = new PickRandomBonusMachine(Config);
		this.StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);
		
		foreach (tk2dUIItem item in Items) {
			// The per-iteration copy gives each click handler its own item.
			tk2dUIItem currentItem = item;
			item.OnClick += () => Picked(currentItem);
		}
	}

	public virtual void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings)
	{
		// Per-round state is rebuilt here, so the lists hold no objects from an earlier round.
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
	}
	
	protected virtual void Picked(tk2dUIItem item)
	{
		// Clicks during a fade or after the final pick are ignored.
		if (ready && !done) {
			ready = false;
			// StartCoroutine runs CompletionAnimation up to its first yield at once, so done is
			// already true before another click arrives, and this Dequeue is never reached with an
			// empty queue.
			Resource currentWinnings = Winnings.Dequeue();
			
			GameObject tmp = (GameObject) Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity);
			tmp.transform.parent = item.transform.parent;
            // The extra unit of local z puts the result just behind the item, so the item covers
            // it until it is hidden.
            tmp.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z + 1);
			TempAssets.Add(tmp);

			Color startingColor;
			Color endColor;

			// Credits adds to the total and flashes green, EndBonus flashes red and is kept for
			// the pulse, and any other name keeps the prefab's contents with a plain white tint.
			if (currentWinnings.Name == "Credits") {
				tmp.GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(currentWinnings.Count);
				tmp.GetComponentInChildren<tk2dSprite>().SetSprite(SuccessSprite);
				SlotsAudioManager.Instance.PlaySound("GetCoin", MachineName, 1);
				WinSoFar += currentWinnings.Count;
				startingColor = new Color(0,1,0);
				endColor = new Color(0,1,0,0);
			} else if (currentWinnings.Name == "EndBonus") {
				tmp.GetComponentInChildren<tk2dSprite>().SetSprite(FailureSprite);
				tmp.GetComponentInChildren<tk2dTextMesh>().text = "";
				SlotsAudioManager.Instance.PlaySound("GetFail", MachineName, 1);
				FailImages.Add(tmp);
				startingColor = new Color(1,0,0);
				endColor = new Color(1,0,0,0);
			} else {
				startingColor = new Color(1,1,1);
				endColor = startingColor;
			}

			tmp.GetComponentInChildren<tk2dTextMesh>().Commit();

            tmp.transform.localScale = new Vector3(RewardScale, RewardScale, RewardScale);
			
			// The item is tinted for 0.2s, faded to zero alpha over 0.5s, and then hidden, so
			// picks stay locked for about 0.7s.
			var sequence = new Sequence();
			sequence.Append(HOTween.To(item.GetComponent<tk2dSprite>(), 0.2f, new TweenParms().Prop("color", startingColor)));
			sequence.Append(HOTween.To(item.GetComponent<tk2dSprite>(), 0.5f, new TweenParms().Prop("color", endColor)));
			sequence.AppendCallback( () => {
				item.gameObject.SetActive(false);
				ready = true;
				
			});
			sequence.Play();
			
			// The total updates right away rather than after the fade.
			WinningText.text = "Winnings: " + Util.CreditFormat(WinSoFar, false, false);
			WinningText.Commit();

			// For example, a queue of three entries allows exactly three picks, and the third one
			// starts completion.
			if(Winnings.Count == 0)
			{
				StartCoroutine(CompletionAnimation());
			}

			if(Config.Name == "Jungle") {
				UserManager.Instance.SetQuestResource("Jungle_Bonus_Pots", 1, true);
			}
		}
	}
	

	/// <summary>
	/// Every item is dimmed to half alpha, but only still-active items get a result, each showing a
	/// NonWinnings count with the success sprite.
	/// </summary>
	protected virtual void DisplayHidden(){
		foreach (tk2dUIItem item in Items){
			item.GetComponent<tk2dSprite>().color = new Color(1,1,1,0.5f);
			if(item.gameObject.activeSelf)
			{
				Resource currentWinnings = NonWinnings.Dequeue();
				
				GameObject tmp = (GameObject) Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity);
				tmp.transform.parent = item.transform.parent;
	            tmp.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, item.transform.localPosition.z + 1);
				TempAssets.Add(tmp);

				tmp.GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(currentWinnings.Count);
				tmp.GetComponentInChildren<tk2dSprite>().SetSprite(SuccessSprite);
				tmp.GetComponentInChildren<tk2dTextMesh>().Commit();
			}
		}
	}
	
	/// <summary>
	/// Timing: 1s wait, pulse and reveal, 3s, stop pulses and show the dialog, 3s, then raise
	/// OnComplete.
	/// </summary>
	protected virtual IEnumerator CompletionAnimation()
	{
		done = true;
		ready = false;
		
		yield return new WaitForSeconds(1f);

		// Animate fail images
		foreach(GameObject fail in FailImages) {
			// Loops(-1) with Yoyo scales to 1.2 and back without end, so the Kill below is needed
			// to stop it.
			var failLoop = HOTween.To(fail.transform, 1f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Loops(-1));
			failLoop.loopType = LoopType.Yoyo;
		}

		DisplayHidden();
		
		yield return new WaitForSeconds(3f);

		// Destroy fail image animations
		foreach(GameObject fail in FailImages) {
			HOTween.Kill(fail.transform);
		}

		GameLogic.DisplayFreeSpinDialog(WinSoFar);

		yield return new WaitForSeconds(3f);
		
		RaiseComplete();
		yield return null;
	}
	
	public virtual void Reset()
	{
		// Skipped when Reset runs twice without InitWinnings in between.
		if(TempAssets != null) 
		{
			TempAssets.ForEach(t => {
				Destroy(t);
			});
			TempAssets = null;
		}
		
		foreach (tk2dUIItem item in Items) {
			// Restores full white, because the pick fade left the item transparent.
			item.GetComponent<tk2dSprite>().color = Color.white;
			item.gameObject.SetActive(true);
		}
		WinningText.text = "Winnings: 0";
		WinningText.Commit();
	}
	
	protected void RaiseComplete()
	{
		if (OnComplete != null) {
			OnComplete();
		}
	}
}
