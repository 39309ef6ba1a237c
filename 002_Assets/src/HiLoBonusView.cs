/*
 * Drives the view of a higher-or-lower card bonus. Start loads a config chosen by experiment
 * cohort, builds the bonus and state machines, and turns the Hi and Lo button clicks into
 * OnHiLoChoice events. DisplayValue spawns each card, animates it to storage on an initial or
 * successful guess or drops it away on a failure, and raises OnDisplayCompleted when the animation
 * ends. Init, UpdateRewards and SetButtonState update the paytable and buttons. GameOver pulses
 * the reached reward, shows the win dialog and raises OnComplete.
 */
using UnityEngine;

using System.Collections.Generic;

using Holoville.HOTween;

using Engine;

using System.IO;

public class HiLoBonusView : BonusView, IHiLoBonusView
{
	public GameObject[] RewardAmounts;

	public tk2dUIItem HiButton;
	public tk2dUIItem LoButton;
	public tk2dSprite HiSprite;
	public tk2dSprite LoSprite;

	public tk2dSprite RewardSprite;
	public GameObject RewardFrame;

	public PlayingCard CardPrefab;

	private HiLoConfig Config;
	private HiLoBonusMachine Machine;

	private bool ButtonsPressable;

	/// <summary>
	/// Card kept at the storage position; replaced and destroyed when a later initial or successful
	/// card arrives there.
	/// </summary>
	private PlayingCard CurrentPlayingCard;

	public event System.Action OnComplete;
	public event System.Action OnDisplayCompleted;
	public event System.Action<HiLoChoice> OnHiLoChoice;

	/// <summary>
	/// Paytable index last passed to UpdateRewards; GameOver pulses this entry.
	/// </summary>
	public int CurrentReward;

	public Color PaytableCurrentColor;
	public Color PaytableUnreachedColor;
	public Color PaytableReachedColor;

	private void Start()
	{
		TextAsset configData;
		// Cohorts 1 and 3 load the "_b" config, the rest load the plain name, from the loaded
		// bundle when there is one.
		int cohort = UserManager.Instance.GetExperiment("E3");
		switch (cohort)
		{
		case 1:
		case 3:
			if (SlotLoader.LatestLoader != null)
			{
				configData = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName + "_b") as TextAsset;
			}
			else
			{
				configData = Resources.Load(ConfigName + "_b") as TextAsset;
			}
			break;
		default:
			if (SlotLoader.LatestLoader != null)
			{
				configData = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName) as TextAsset;
			}
			else
			{
				configData = Resources.Load(ConfigName) as TextAsset;
			}
			break;
		}		
		Stream stream = new MemoryStream(configData.bytes);
		Config = new HiLoConfig(stream);
		Machine = new HiLoBonusMachine(Config);
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, this.GameLogic);

		// Both buttons only raise OnHiLoChoice; they do nothing when no one subscribes.
		HiButton.OnClick += HiButton_OnClick;
		LoButton.OnClick += LoButton_OnClick;
	}

	void LoButton_OnClick()
	{
		if (OnHiLoChoice != null)
		{
			OnHiLoChoice(HiLoChoice.Low);
		}
	}

	void HiButton_OnClick()
	{
		if (OnHiLoChoice != null)
		{
			OnHiLoChoice(HiLoChoice.Hi);
		}
	}

	/// <summary>
	/// RewardAmounts needs at least winTable.Count entries; the result marker is hidden and the
	/// frame moves to entry 0.
	/// </summary>
	public void Init(List<double> winTable)
	{
		for (int i = 0; i < winTable.Count; i++)
		{
			RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().text =
				Util.CreditFormat(winTable[i], false, false, Util.DecimalFormat.NoDecimals);
			RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().Commit();
		}

		RewardSprite.gameObject.SetActive(false);
		UpdateRewards(0);
	}

	/// <summary>
	/// Both buttons end up disabled and dimmed because every flag passed is false.
	/// </summary>
	public void Reset()
	{
		if (CurrentPlayingCard != null)
		{
			Destroy(CurrentPlayingCard.gameObject);
			CurrentPlayingCard = null;
		}

		RewardSprite.gameObject.SetActive(false);

		SetButtonState(false, false, false, false);
	}
	
	/// <summary>
	/// value is 1-based: value 11 gives cardList[10], "J", value 14 gives "A", and value 1 gives
	/// "?"; a value outside 1 to 14 throws from the list indexer.
	/// </summary>
	public void DisplayValue(int value, bool initial, bool success)
	{
		PlayingCard newCard = Instantiate<PlayingCard>(CardPrefab);

		List<string> cardList = new List<string>()
			{
				"?",
				"2",
				"3",
				"4",
				"5",
				"6",
				"7",
				"8",
				"9",
				"10",
				"J",
				"Q",
				"K",
				"A"
			};

		// Random.Range with ints excludes the upper bound, so 0 to 3; 3 falls to the default and
		// gives a spade.
		int suit = Random.Range(0, 4);
		CardSuit cardSuit = CardSuit.Club;
		switch (suit)
		{
			case 0:
				cardSuit = CardSuit.Club;
				break;
			
			case 1:
				cardSuit = CardSuit.Diamond;
				break;

			case 2:
				cardSuit = CardSuit.Heart;
				break;

			default:
				cardSuit = CardSuit.Spade;
				break;
		}

		newCard.SetCard(cardList[value - 1], cardSuit);

		newCard.transform.localPosition = new Vector3(.4401665f, 69.11105f, 1303.539f);
		newCard.FlipTo(false, () =>
		{ }, true, .5f);
		newCard.FlipTo(true, () =>
		{
			// The storage spot lies left of centre; the tween moves there at z 1300 and the card
			// is then set to z 1303.539.
			Vector3 cardStoragePosition = new Vector3(-541.6227f, 69.11105f, 1300);

			// The first card of a round goes straight to storage and replaces any previous card.
			if (initial)
			{
				HOTween.To(newCard.transform, .5f,
					new TweenParms()
						.Prop("localPosition", cardStoragePosition)
						.OnComplete(() =>
				{
					if (CurrentPlayingCard != null)
					{
						Destroy(CurrentPlayingCard.gameObject);
					}

					CurrentPlayingCard = newCard;

					newCard.transform.localPosition = new Vector3(-541.6227f, 69.11105f, 1303.539f);

					if (OnDisplayCompleted != null)
					{
						OnDisplayCompleted();
					}
				}));
			}
			else
			{
				// Success and failure both blink the correct or wrong marker twice, half a second
				// per step, before moving the card.
				if (success)
				{
					Sequence s = new Sequence();
					s.AppendCallback(() =>
						{
							ShowResult(success);
						});
					s.AppendInterval(.5f);
					s.AppendCallback(() =>
					                 {
						HideResult();
					});
					s.AppendInterval(.5f);
					s.AppendCallback(() =>
					{
						ShowResult(success);
					});
					s.AppendInterval(.5f);
					s.AppendCallback(() =>
					{
						HideResult();
					});
					s.Append(HOTween.To(newCard.transform, .5f,
					                    new TweenParms()
					                    	.Prop("localPosition", cardStoragePosition)
					                    	.OnComplete(() =>
					             {
						if (CurrentPlayingCard != null)
						{
							Destroy(CurrentPlayingCard.gameObject);
						}

						CurrentPlayingCard = newCard;

						newCard.transform.localPosition = new Vector3(-541.6227f, 69.11105f, 1303.539f);

						if (OnDisplayCompleted != null)
						{
							OnDisplayCompleted();
						}
					})));

					s.Play();

					// The sound is played at once, while the sequence is still running.
					SlotsAudioManager.Instance.PlaySound("CardSuccess", MachineName, 1, 0);
				}
				else
				{
					Sequence s = new Sequence();
					s.AppendCallback(() =>
					{
						ShowResult(success);
					});
					s.AppendInterval(.5f);
					s.AppendCallback(() =>
					{
						HideResult();
					});
					s.AppendInterval(.5f);
					s.AppendCallback(() =>
					                 {
						ShowResult(success);
					});
					s.AppendInterval(.5f);
					s.AppendCallback(() =>
					                 {
						HideResult();
					});
					// The card turns by 50 degrees relative to its rotation and falls off the
					// bottom over 1.5 s; CurrentPlayingCard stays the stored card.
					s.Append(HOTween.To(newCard.transform, 1.5f,
						new TweenParms()
							.Prop("localRotation", Quaternion.Euler(0, 0, 50), true)
							.Prop("localPosition", new Vector3(.4401665f, -1500.1111f, 1303.539f))));

					// The failed card is destroyed before listeners hear the display is complete.
					s.AppendCallback(() =>
					                 {
						Destroy(newCard.gameObject);
						if (OnDisplayCompleted != null)
						{
							OnDisplayCompleted();
						}
					});

					s.Play();

					SlotsAudioManager.Instance.PlaySound("GetFail", MachineName, 1, 0);
				}
			}
		}, false, .5f);
	}

	public void ShowResult(bool success)
	{
		if (success)
		{
			RewardSprite.SetSprite("choice_correct");
		}
		else
		{
			RewardSprite.SetSprite("choice_wrong");
		}

		RewardSprite.gameObject.SetActive(true);
	}

	public void HideResult()
	{
		RewardSprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// The reward text scales up to 20 and back in four half-second yoyo loops (2 s), then after
	/// 1.5 s the dialog shows amount, and 2 s later OnComplete is raised.
	/// </summary>
	public void GameOver(double amount)
	{
		var tw = HOTween.To(RewardAmounts[CurrentReward].GetComponentInChildren<tk2dTextMesh>(), .5f, new TweenParms()
			.Prop("scale", new Vector3(20, 20, 20))
			.Loops(4));
		tw.loopType = LoopType.Yoyo;

		Sequence s = new Sequence();

		s.Append(tw);

		s.AppendInterval(1.5f);

		s.AppendCallback(() =>
		                 {
		GameLogic.DisplayFreeSpinDialog(amount);
		});

		s.AppendInterval(2);

		s.AppendCallback(() =>
		{
			if (OnComplete != null)
			{
				OnComplete();
			}
		});

		s.Play();
	}
	
	/// <summary>
	/// The frame slides to the entry, one unit nearer on z, and colors change only on arrival.
	/// Example with pos 2 of 5: entries 0 and 1 get the reached color, 2 the current color with
	/// white text, 3 and 4 the unreached color; all but 2 get gray text.
	/// </summary>
	public void UpdateRewards(int pos)
	{
		CurrentReward = pos;

		HOTween.To(RewardFrame.transform, 1f, new TweenParms()
		           	.Prop("localPosition", RewardAmounts[pos].transform.localPosition + new Vector3(0,0,-1))
				.OnComplete(() =>
				{
			for (int i = 0; i < RewardAmounts.Length; i++) 
			{
				if (i < pos)
				{
					RewardAmounts[i].GetComponentInChildren<tk2dSprite>().color = PaytableReachedColor;
				}
				else if (i > pos)
				{
					RewardAmounts[i].GetComponentInChildren<tk2dSprite>().color = PaytableUnreachedColor;
				}

				if (pos == i)
				{
					RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().color = Color.white;
					RewardAmounts[i].GetComponentInChildren<tk2dSprite>().color = PaytableCurrentColor;
				}
				else
				{
					RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().color = Color.gray;
				}
				
				// Resets every text scale to 15, undoing the pulse GameOver applies.
				RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().scale = new Vector3(15, 15, 15);
				RewardAmounts[i].GetComponentInChildren<tk2dTextMesh>().Commit();
			}
		})
			);
	}

	Tweener highButton;
	Tweener lowButton;
	/// <summary>
	/// Old pulse tweens are killed first so loops don't stack, and both sprites return to full size
	/// and opacity. An enabled button pulses between 1 and 1.1; a disabled one is dimmed to half
	/// alpha unless its Selected flag keeps the player's choice opaque.
	/// </summary>
	public void SetButtonState(bool higher, bool lower, bool highSelected, bool lowSelected)
	{
		if (highButton != null)
		{
			highButton.Kill();
			highButton = null;
		}
		if (lowButton != null)
		{
			lowButton.Kill();
			lowButton = null;
		}

		HiSprite.scale = Vector3.one;
		LoSprite.scale = Vector3.one;
		HiSprite.color = new Color(1, 1, 1, 1);
		LoSprite.color = new Color(1, 1, 1, 1);

		if (higher)
		{
			highButton = HOTween.To(HiSprite, .5f, new TweenParms()
				.Prop("scale", new Vector3(1.1f, 1.1f, 1.1f))
				.Loops(-1));
			highButton.loopType = LoopType.Yoyo;

			HiButton.enabled = true;
		}
		else
		{
			HiButton.enabled = false;
			if (!highSelected)
			{
				HiSprite.color = new Color(1, 1, 1, .5f);
			}
		}

		if (lower)
		{
			lowButton = HOTween.To(LoSprite, .5f, new TweenParms()
				.Prop("scale", new Vector3(1.1f, 1.1f, 1.1f))
				.Loops(-1));
			lowButton.loopType = LoopType.Yoyo;

			LoButton.enabled = true;
		}
		else
		{
			LoButton.enabled = false;
			if (!lowSelected) 
			{
				LoSprite.color = new Color(1, 1, 1, .5f);
			}
		}
	}
}
