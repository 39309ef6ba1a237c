/*
 * Runs a pyramid pick bonus in which the player taps one amulet per row and each accepted tap
 * reveals the next resource from a queue that the caller prepares. Start loads the config, builds
 * the config, machine and bonus state machine, sorts each row by x and wires every click to Picked
 * with that item's row index. InitWinnings must run before any tap counts, and Reset should come
 * first, since it is the only place that shows row 0 as selectable. Picked adds credits through
 * the tweened Credits property and climbs a row on "MoveUp". When the winning queue is empty it
 * starts CompletionAnimation, which reveals the untapped items, logs stats and raises OnComplete.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;
using Assets.SlotMachineLogic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class PyramidProgressiveBonusView : BonusView, IBonusView, IProgressiveBonusView, IView
{
	/// <summary>
	/// Row0 to Row5 become levels 0 to 5 of rows in this order, and that level is what Picked
	/// compares with m_level.
	/// </summary>
	public tk2dUIItem[] Row0;
	public tk2dUIItem[] Row1;
	public tk2dUIItem[] Row2;
	public tk2dUIItem[] Row3;
	public tk2dUIItem[] Row4;
	public tk2dUIItem[] Row5;

	/// <summary>
	/// Jagged array built in Start and indexed by level, with each row sorted left to right by
	/// local x.
	/// </summary>
	protected tk2dUIItem[][] rows;

	/// <summary>
	/// Amulets show BaseImage when locked and SelectImage when tappable; BaseRewardImage is the
	/// backdrop for a credits result.
	/// </summary>
	public string BaseImage;
	public string SelectImage;
	public string BaseRewardImage;

	/// <summary>
	/// The plain jackpot sprites appear on the tapped result, and the Win variants are used by
	/// CompletionAnimation for the enlarged symbol.
	/// </summary>
	public string MiniJackpotImage;
	public string MajorJackpotImage;
	public string GrandJackpotImage;
	public string MiniJackpotWinImage;
	public string MajorJackpotWinImage;
	public string GrandJackpotWinImage;
	public string EscalationImage;
	public string LossImage;

	public tk2dTextMesh WinningText;
	public tk2dTextMesh PromptText;

	/// <summary>
	/// Each reveal instantiates this prefab, and the code reads a tk2dSprite, a child tk2dTextMesh
	/// and a ProgressiveResultItem from it.
	/// </summary>
	public GameObject ResultPrefab;

	/// <summary>
	/// Indexed by level; after a "MoveUp" the entry is switched off and on again to restart its
	/// animation.
	/// </summary>
	public GameObject[] ProgressRowAnimations;

	protected PyramidProgressiveConfig Config;
	protected PyramidProgressiveMachine Machine;

	public event Action OnComplete;
	/// <summary>
	/// Holds every spawned result object so that Reset can destroy them; InitWinnings creates a new
	/// list.
	/// </summary>
	protected List<GameObject> TempAssets;

	/// <summary>
	/// Counts every tap, including taps on other rows and taps made while a reveal is still
	/// animating.
	/// </summary>
	protected int ClickCount = 0;
    /// <summary>
    /// CompletionAnimation sets done, which blocks all further picks; ready is false only while a
    /// reveal animates.
    /// </summary>
    protected bool done = false;
	/// <summary>
	/// Only taps on this row are accepted: Reset sets it to -1, so nothing matches until
	/// InitWinnings sets it to 0.
	/// </summary>
	protected int m_level;
    /// <summary>
    /// Set by Picked to "mini", "major", "grand" or "fail" and chooses the CompletionAnimation
    /// branch; it stays empty if the last pick was credits or "MoveUp".
    /// </summary>
    protected string resultState = string.Empty;
    protected string jackpotType;

    void Start()
	{
		TextAsset configAsset;
		// An experiment value of 1 or 3 selects the asset named ConfigName + "_b"; any other value
		// uses ConfigName. Either asset comes from the latest loader's bundle when one exists,
		// otherwise from Resources.
		int exp = UserManager.Instance.GetExperiment("E3");
		
		if (exp == 1 || exp == 3) {
			if (SlotLoader.LatestLoader != null) configAsset = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName + "_b") as TextAsset;
			else configAsset = Resources.Load(ConfigName + "_b") as TextAsset;
		} else {
			if (SlotLoader.LatestLoader != null) configAsset = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName) as TextAsset;
			else configAsset = Resources.Load(ConfigName) as TextAsset;
		}
		
		Stream configStream = new MemoryStream(configAsset.bytes);

		Config = new PyramidProgressiveConfig(configStream);
		Machine = new PyramidProgressiveMachine(Config);
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);
		
		rows = new tk2dUIItem[][] { Row0, Row1, Row2, Row3, Row4, Row5 };

		m_level = 0;

        for (int i = 0; i < rows.Length; i++) {
            // Arrange based on x coordinate
			int level = i;
			// The comparator truncates the x difference to int, so items less than one unit apart
			// compare as equal, e.g. 10.4 against 10.0 gives 0.
			Array.Sort<tk2dUIItem>(rows[i], (left, right) => { return (int)(left.transform.localPosition.x - right.transform.localPosition.x); });
		

			foreach (var item in rows[i]) {
				var capturedItem = item;
				capturedItem.OnClick += () => { Picked(capturedItem, level); };
			}
		}
	}

	void FixedUpdate()
	{
		// Refreshes the progressive jackpot display on every physics step.
		StateMachine.UI.UI.UpdateProgressiveUI(MachineName);
	}

	/// <summary>
	/// Picked consumes one Winnings entry per accepted tap, and DisplayHidden consumes one
	/// NonWinnings entry per item still active.
	/// </summary>
	protected Queue<Resource> Winnings, NonWinnings;
	/// <summary>
	/// The result object of the final jackpot or EndBonus pick; CompletionAnimation may replace it
	/// with the enlarged jackpot symbol.
	/// </summary>
	protected GameObject ResultImage;

	protected bool ready = false;

	public virtual void InitWinnings(Queue<Resource> winnings, Queue<Resource> nonWinnings)
	{
		Winnings = winnings;
		NonWinnings = nonWinnings;
		done = false;
		
		ready = true;
		TempAssets = new List<GameObject>();

		// Writes the field directly, so the total resets with no count-down tween.
		credits = 0;
		WinningText.text = "Winnings: 0";
		WinningText.Commit();
		PromptText.text = "Find the Jackpot! Tap any green amulet.";

		m_level = 0;
		// With level 0 this call does nothing, because UnlockRow only animates levels above 0.
		UnlockRow(m_level);
	}

	/// <summary>
	/// Flips one amulet to SelectImage by squashing its width to 0 over 0.05s, swapping the sprite,
	/// then widening back over 0.175s. Index staggers the start by 0.08s, so item 4 starts at
	/// 0.32s.
	/// </summary>
	protected void Unlock(tk2dUIItem item, int index)
	{
		tk2dSprite amulet = item.GetComponentInChildren<tk2dSprite>();
		float delay = (index * 0.08f);
		Sequence s = new Sequence();
		s.AppendInterval(delay);
		s.Append(HOTween.To(amulet.transform, 0.05f , "localScale", new Vector3(0, 1, 1)));
		s.AppendCallback(() => { amulet.SetSprite(SelectImage); });
		s.Append(HOTween.To(amulet.transform, 0.175f , "localScale", new Vector3(1, 1, 1)));
		s.Play();
	}

	/// <summary>
	/// Locks the row below, then flips each item of this row to selectable; nothing happens for
	/// level 0.
	/// </summary>
	protected void UnlockRow(int level)
	{
		if (level > 0) {
			LockRow(level - 1);

			// Turn on new row
			tk2dUIItem[] row = rows[level];
			for (int j = 0; j < row.Length; j++) {
				Unlock(row[j], j);
			}
			// Picked has already incremented m_level before this call, so the value here normally
			// stays the same.
			m_level = level;
		}
	}

	/// <summary>
	/// Only items still active, meaning untapped, animate: each squashes to 0.2 width with a 0.08s
	/// stagger, then on completion returns to full scale showing BaseImage.
	/// </summary>
	protected void LockRow(int level)
	{
		tk2dUIItem[] row = rows[level];
		for (int j = 0; j < row.Length; j++) {
			tk2dUIItem item = row[j];
			if (item.gameObject.activeSelf) {
				tk2dSprite amulet = item.GetComponentInChildren<tk2dSprite>();
				float delay = (j * 0.08f);
				Sequence s = new Sequence(new SequenceParms().OnComplete(() => { 
					amulet.transform.localScale = new Vector3(1, 1, 1);
					amulet.SetSprite(BaseImage);
				}));
				s.AppendInterval(delay);
				s.Append(HOTween.To(amulet.transform, 0.16f , "localScale", new Vector3(0.2f, 1, 1)));
				s.Play();
			}
		}
	}

	/// <summary>
	/// The outcome depends only on queue order and not on which item is tapped; a tap counts only
	/// on the current row, while ready is true and before done is set.
	/// </summary>
	protected virtual void Picked(tk2dUIItem item, int level)
	{
		ClickCount++;
		PromptText.text = "Keep tapping!";
		if (level == m_level && ready && !done) {
			ready = false;
			// Display result
			Resource winning = Winnings.Dequeue();

			GameObject result = GameObject.Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			result.transform.parent = item.transform.parent;
			// Placed at the tapped item's position with z one unit lower, under the same parent.
			result.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, (item.transform.localPosition.z - 1));
			// Starts collapsed so that the sequence below can widen it.
			result.transform.localScale = new Vector3(0, 1, 1);
			TempAssets.Add(result);

            double amount = 0;

			// Credits adds winning.Count, while each jackpot adds the user's current jackpot value
			// for this config, which is also kept for stats.
			if (winning.Name == "Credits") {
				amount = winning.Count;
				SlotsAudioManager.Instance.PlaySound("GetCoin", MachineName, 1.0f);

			} else if (winning.Name == "MiniJackpot") {
                amount = GetStateMachine().User.GetJackpot(Config.Name, "MiniJackpot");
                jackpotCredits = amount;
                jackpotType = winning.Name;
				SlotsAudioManager.Instance.PlaySound("GetCoin", MachineName, 1.0f);
				ResultImage = result;
				resultState = "mini";
                PromptText.text = "You found the Jackpot!";

			} else if (winning.Name == "MajorJackpot") {
                amount = GetStateMachine().User.GetJackpot(Config.Name, "MajorJackpot");
                jackpotCredits = amount;
                jackpotType = winning.Name;
				SlotsAudioManager.Instance.PlaySound("GetCoin", MachineName, 1.0f);
				ResultImage = result;
				resultState = "major";
                PromptText.text = "You found the Jackpot!";

			} else if (winning.Name == "GrandJackpot") {
                amount = GetStateMachine().User.GetJackpot(Config.Name, "GrandJackpot");
                jackpotCredits = amount;
                jackpotType = winning.Name;
				SlotsAudioManager.Instance.PlaySound("GetCoin", MachineName, 1.0f);
				ResultImage = result;
				resultState = "grand";
                PromptText.text = "You found the Jackpot!";

			} else if (winning.Name == "MoveUp") {
				// Raising the level at once makes the next row the valid one, but ready stays
				// false until the reveal sequence finishes.
				m_level++;
				SlotsAudioManager.Instance.PlaySound("GetCoin", MachineName, 1.0f);

			} else if (winning.Name == "EndBonus") {

				SlotsAudioManager.Instance.PlaySound("GetFail", MachineName, 1.0f);
				ResultImage = result;
				resultState = "fail";
                PromptText.text = "You found riches, but not the Jackpot!";
			}

            // Only positive amounts start the count-up, so "MoveUp" and "EndBonus" leave the total
            // unchanged.
            if (amount > 0) {
                UpdateCredits(amount);
            }

            SetupResultForWinning(winning, result);

			Color color = new Color(0, 1, 0);
			result.GetComponentInChildren<tk2dTextMesh>().Commit();
			// The item tints green (0.1s), collapses (0.15s), then the result widens (0.15s), 0.4s
			// in all. On completion a "MoveUp" unlocks the new row, and the tapped item is hidden
			// before taps are accepted again.
			Sequence s = new Sequence(new SequenceParms().OnComplete(() => {
				if (winning.Name == "MoveUp") {
					UnlockRow(m_level);
					ProgressRowAnimations [m_level].SetActive(false);
					ProgressRowAnimations [m_level].SetActive(true);
				}
				item.transform.localScale = new Vector3(1, 1, 1);
				item.gameObject.SetActive(false);
				ready = true;
			}));
			s.Append(HOTween.To(item.GetComponent<tk2dSprite>(), 0.1f, new TweenParms().Prop("color", color)));
			s.Append(HOTween.To(item.GetComponent<tk2dSprite>().transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(0, 1, 1))));
			result.transform.localScale = new Vector3(0, 1, 1);
			s.Append(HOTween.To(result.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))));
			s.Play();

			// Completion starts while the reveal is still playing; done stays set, so taps remain
			// blocked even after the sequence sets ready back to true.
			if (Winnings.Count == 0) {
				StartCoroutine(CompletionAnimation());
			}
		}
	}

    /// <summary>
    /// Only one count-up tween runs at a time; a new win kills the running one.
    /// </summary>
    Tweener CreditTween;
    double jackpotCredits;
    double targetCredits = 0;
    /// <summary>
    /// Accumulates into targetCredits and starts a new 1s tween of Credits from its shown value, so
    /// wins that come close together are not lost. Example: shown at 200 while heading to 500, a
    /// win of 300 sets the target to 800 and tweens from 200 to 800.
    /// </summary>
    public void UpdateCredits(double amount) {
        targetCredits += amount;
        if (CreditTween != null) {
            CreditTween.Kill();
            CreditTween = null;
        }
        CreditTween = HOTween.To(this, 1.0f, new TweenParms().
              Prop("Credits", new PlugDouble(targetCredits)));
    }

    double credits = 0;
    /// <summary>
    /// The tween drives this setter, and every set rewrites and commits the winnings text.
    /// </summary>
    public double Credits { 
        get { return credits; }
        set {
            credits = value;
            WinningText.text = "Winnings: " + Util.CreditFormat(credits, false, false, Util.DecimalFormat.NoDecimals);
            WinningText.Commit();
        }
    }

    /// <summary>
    /// Picks the sprite and text for a result; DisplayHidden passes showAnimation as false. Jackpot
    /// results keep the prefab's text.
    /// </summary>
    protected virtual void SetupResultForWinning(Resource winning, GameObject result, bool showAnimation = true) {
        if (winning.Name == "Credits") {
            result.GetComponentInChildren<tk2dTextMesh>().text = Util.CreditFormat(winning.Count, true, true, Util.DecimalFormat.NoDecimals);
            result.GetComponentInChildren<tk2dSprite>().SetSprite(BaseRewardImage);
            var resultItem = result.GetComponent<ProgressiveResultItem>();
            if (showAnimation) {
                resultItem.PlayAnim("CoinExplosionAnim");
            }
        } else if (winning.Name == "MoveUp") {
            result.GetComponentInChildren<tk2dSprite>().SetSprite(EscalationImage);
            var resultItem = result.GetComponent<ProgressiveResultItem>();
            if (showAnimation) {
                resultItem.PlayAnim("ProgressTapAnim");
            }
		} else if (winning.Name == "MiniJackpot") {
			result.GetComponentInChildren<tk2dSprite>().SetSprite(MiniJackpotImage);
		} else if (winning.Name == "MajorJackpot") {
			result.GetComponentInChildren<tk2dSprite>().SetSprite(MajorJackpotImage);
		} else if (winning.Name == "GrandJackpot") {
			result.GetComponentInChildren<tk2dSprite>().SetSprite(GrandJackpotImage);
		} else if (winning.Name == "EndBonus") {
			result.GetComponentInChildren<tk2dSprite>().SetSprite(LossImage);
			result.GetComponentInChildren<tk2dTextMesh>().text = string.Empty;
		}
	}

	/// <summary>
	/// After a 1s wait it branches on resultState, locks the current row, waits 1s, reveals hidden
	/// items, waits 5s, stops ResultImage tweens, shows the dialog and waits 3s. OnComplete is
	/// raised about 10s after the start.
	/// </summary>
	protected virtual IEnumerator CompletionAnimation()
	{
        done = true;
        ready = false;
		yield return new WaitForSeconds(1.0f);

        string jackpotName = string.Empty;
        

		switch (resultState) {
		case "fail":
			// A "fail" result pulses between scales 1.0 and 1.2 with no end until the kill below.
			Tweener t = HOTween.To(ResultImage.transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Loops(-1));
			t.loopType = LoopType.Yoyo;
            break;
        case "mini":
            // The enlarged symbol becomes ResultImage, so DisplayHidden measures its delays from
            // it and the later kill stops its pulse.
            ResultImage = BuildAnimationForJackpotSymbol(MiniJackpotWinImage);
            jackpotName = "Mini Jackpot";
			break;
		case "major":
			ResultImage = BuildAnimationForJackpotSymbol(MajorJackpotWinImage);
            jackpotName = "Major Jackpot";
			break;
		case "grand":
            ResultImage = BuildAnimationForJackpotSymbol(GrandJackpotWinImage);
            jackpotName = "Grand Jackpot";
			break;
		}

		LockRow(m_level);
		yield return new WaitForSeconds(1.0f);
        DisplayHidden();
		yield return new WaitForSeconds(5.0f);
		// Stops the endless pulse tweens on the current ResultImage before the dialog appears.
		HOTween.Kill(ResultImage.transform);

		GameLogic.DisplayFreeSpinDialog(Credits);

		yield return new WaitForSeconds(3.0f);
        // Captured now so the delayed toaster shows this amount.
        var creditsWon = Credits;
		if (jackpotName != string.Empty) {
			Sequence seq = new Sequence();
			// The toaster fires 5s later, after OnComplete has already been raised.
			seq.AppendInterval(5.0f);
			seq.AppendCallback(() => {
				string playerName = "You";
                GameLogic.UI.ShowProgressiveToaster(new ToasterConfig() { Title = playerName + " just won the " + jackpotName + ": " + String.Format("{0:n0}", creditsWon) + "!" });
			});
			seq.Play();
		}

        SendStats();
        RaiseComplete();
		yield return null;
	}

    /// <summary>
    /// ending_row is one-based. non_jackpot_credits is the total minus the jackpot, e.g. 1500 won
    /// with a 1000 jackpot gives 500.
    /// </summary>
    protected void SendStats() {
        var service = StatsManager.Instance;
        var eventName = "progressive_jackpot";
        var attributes = new Dictionary<string, object>();
        // how much did the player win?
        attributes.Add("credits", credits);
        // what's the difference between the total and the top amount
        attributes.Add("non_jackpot_credits", credits - jackpotCredits);
        // what's the jackpot amount
        attributes.Add("jackpot_credits", jackpotCredits);
        // which jackpot did they win
        attributes.Add("jackpot_type", jackpotType);
        // which level did it end
        attributes.Add("ending_row", m_level + 1);

        // how much did they bet
        attributes.Add("initial_bet", GetStateMachine().User.BetAmount);
        // which machine did they play on
        attributes.Add("machine_name", MachineName);
        attributes.Add("jackpots_won", GetStateMachine().User.GetResource("JackpotsWon").Count);

        service.LogEvent(eventName, attributes);
    }

    /// <summary>
    /// Must be called while ResultImage is still the tapped result. A copy 10 units lower in z
    /// fades in from zero scale while the old sprite grows to 2x and fades out. The copy grows to
    /// 1.75x and moves to the parent's origin, pulses forever after 0.5s, and plays an effect clip
    /// after 1s.
    /// </summary>
    protected GameObject BuildAnimationForJackpotSymbol(string jackpotImage) {
        GameObject result = GameObject.Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        result.transform.parent = ResultImage.transform.parent;
        result.transform.localPosition = new Vector3(ResultImage.transform.localPosition.x, ResultImage.transform.localPosition.y, (ResultImage.transform.localPosition.z - 10));
        result.transform.localScale = new Vector3(0, 0, 1);
        result.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
        result.GetComponentInChildren<tk2dSprite>().SetSprite(jackpotImage);
        TempAssets.Add(result);

        // shrink source
        tk2dSprite baseSprite = ResultImage.GetComponentInChildren<tk2dSprite>();
        HOTween.To(baseSprite.transform, 0.5f, "localScale", new Vector3(2.0f, 2.0f, 1.0f));
        HOTween.To(baseSprite, 0.25f, new TweenParms().Prop("color", new Color(1, 1, 1, 0)));
        // enlarge result
        HOTween.To(result.transform, 0.5f, "localScale", new Vector3(1.75f, 1.75f, 1.0f));
        HOTween.To(result.transform, 0.5f, "localPosition", new Vector3(0, 0, result.transform.localPosition.z - 4));
        var sprite = result.GetComponent<tk2dSprite>();
        HOTween.To(sprite, 0.25f, new TweenParms().Prop("color", new Color(1, 1, 1, 1)));

        var pulseTween = HOTween.To(result.transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(2.2f, 2.1f, 1.0f)).Loops(-1).Delay(0.5f));
        pulseTween.loopType = LoopType.Yoyo;
        Sequence effectSequence = new Sequence();
        effectSequence.AppendInterval(1.0f);
        effectSequence.AppendCallback(() => {
			var resultItem = result.GetComponent<ProgressiveResultItem>();
			if (resultState == "mini") {
				resultItem.PlayAnim("GrandJackpotAnim");
			} else if (resultState == "major") {
				resultItem.PlayAnim("GrandJackpotAnim");
			} else if (resultState == "grand") {
				resultItem.PlayAnim("GrandJackpotAnim");
			}
        });
        effectSequence.Play();

        return result;
    }

    /// <summary>
    /// Every item still active dequeues one non-winning resource, so NonWinnings needs at least
    /// that many entries. Its reveal, one unit higher in z at alpha 0.375, waits 2s plus
    /// distance/1000 seconds, e.g. 2.3s at 300 units. A jackpot reveal waits only 0.5s and then
    /// pulses three times for 6s.
    /// </summary>
    protected virtual void DisplayHidden()
	{
        // Create result images to hop out and cover the icons
        for (int i = 0; i < rows.Length; i++) {
            tk2dUIItem[] row = rows[i];
            for (int j = 0; j < row.Length; j++) {
                tk2dUIItem item = row[j];
                if (item.gameObject.activeSelf) {
                    float dist = Vector3.Distance(item.gameObject.transform.localPosition, ResultImage.transform.localPosition);
                    float delay = dist / 1000;
                    Debug.Log(delay);
                    Color color = new Color(1, 1, 1, 0.375f);
                    Resource winning = NonWinnings.Dequeue();
                    GameObject result = GameObject.Instantiate(ResultPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    result.transform.parent = item.transform.parent;
                    result.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, (item.transform.localPosition.z + 1));
                    TempAssets.Add(result);
                    SetupResultForWinning(winning, result, false);
                    tk2dSprite sprite = result.GetComponentInChildren<tk2dSprite>();
					sprite.transform.localScale = new Vector3(0, 1, 1);

                    Sequence s = new Sequence(new SequenceParms().OnComplete(() => {
						item.transform.localScale = new Vector3(1, 1, 1);
                        item.gameObject.SetActive(false);
                    }));
					if (winning.Name.Contains("Jackpot")) {
						s.AppendInterval(0.5f);
					} else {
						s.AppendInterval(delay + 2.0f);
					}
					s.Append(HOTween.To(item.gameObject.transform, 0.05f , "localScale", new Vector3(0, 1, 1)));
					s.Append(HOTween.To(sprite.GetComponent<tk2dSprite>(), 0.1f, new TweenParms().Prop("color", color)));
					s.Append(HOTween.To(sprite.transform, 0.175f, "localScale", new Vector3(1, 1, 1)));
					if (winning.Name.Contains("Jackpot")) {
						for (int k = 0; k < 3; k++) {
							s.Append(HOTween.To(sprite.transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))));
							s.Append(HOTween.To(sprite.transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))));
						}
					}
					s.Play();
                }
            }
        }
    }

	/// <summary>
	/// Destroys spawned results, reactivates all items with row 0 selectable and the rest on
	/// BaseImage, and zeroes the totals. Setting m_level to -1 rejects taps until InitWinnings
	/// runs.
	/// </summary>
	public virtual void Reset() {
		if (TempAssets != null) {
			TempAssets.ForEach((t) => { Destroy (t); });
			TempAssets = null;
		}
		for (int i = 0; i < rows.Length; i++) {
			foreach(tk2dUIItem item in rows[i]) {
				item.gameObject.SetActive(true);
				item.GetComponent<tk2dSprite>().color = Color.white;
				item.transform.localScale = new Vector3(1, 1, 1);
				if (item.GetComponentInChildren<tk2dSprite>() != null) {
					if (i == 0) {
						tk2dSprite sprite = item.GetComponentInChildren<tk2dSprite>();
						sprite.SetSprite(SelectImage);
					} else {
						item.GetComponentInChildren<tk2dSprite>().SetSprite(BaseImage);
					}
				}
			}
		}

        WinningText.text = "Winnings: 0";
        WinningText.Commit();
        targetCredits = 0;

        jackpotType = string.Empty;
        jackpotCredits = 0;
        credits = 0;
        m_level = -1;
    }

    /// <summary>
    /// Does nothing when no handler is subscribed.
    /// </summary>
    protected void RaiseComplete()
	{
		if (OnComplete != null) {
			OnComplete();
		}
	}
}
