/*
 * Deal or no deal bonus view. The intro shows the range the offers fall in and how many offers
 * the player gets; Begin starts the round. Each offer is shown with the offers left, and the
 * player takes it (Deal) or passes (No Deal); the last offer can only be taken. Once the deal is
 * taken the amount is shown, the reward summary follows and the round completes.
 */
using System;
using System.Collections;
using System.IO;
using Engine;
using UnityEngine;

public class DealNoDealBonusView : BonusView, IDealOrNoDealBonusView, IView
{
	public tk2dUIItem BeginButton;
	public tk2dUIItem DealButton;
	public tk2dUIItem NoDealButton;

	public GameObject IntroPanel;
	public GameObject OfferPanel;

	public tk2dTextMesh RangeText;
	public tk2dTextMesh OfferText;
	public tk2dTextMesh TriesText;
	public tk2dTextMesh WinningText;

	protected DealNoDealConfig Config;
	protected DealNoDealBonusMachine Machine;

	public event Action OnComplete;
	public event Action OnBegin;
	public event Action OnTakeDeal;
	public event Action OnPassDeal;

	/// <summary>
	/// Set only by SetCurrentOffer and cleared by either answer, CompleteBonus and Reset, so each
	/// shown offer accepts exactly one Deal or No Deal click.
	/// </summary>
	bool ready;

	/// <summary>
	/// E3 cohorts 1 and 3 load the "&lt;ConfigName&gt;_b" workbook; assets come from the latest
	/// SlotLoader bundle when one exists, otherwise from Resources. Config, Machine and
	/// StateMachine must be built in this order, since each wraps the one before.
	/// </summary>
	void Start()
	{
		TextAsset configAsset;
		int exp = UserManager.Instance.GetExperiment("E3");
		if (exp == 1 || exp == 3) {
			if (SlotLoader.LatestLoader != null) configAsset = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName + "_b") as TextAsset;
			else configAsset = Resources.Load(ConfigName + "_b") as TextAsset;
		} else {
			if (SlotLoader.LatestLoader != null) configAsset = SlotLoader.LatestLoader.Bundle.LoadAsset(ConfigName) as TextAsset;
			else configAsset = Resources.Load(ConfigName) as TextAsset;
		}

		Stream configStream = new MemoryStream(configAsset.bytes);
		Config = new DealNoDealConfig(configStream);
		Machine = new DealNoDealBonusMachine(Config);
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);

		BeginButton.OnClick += BeginButton_OnClick;
		DealButton.OnClick += DealButton_OnClick;
		NoDealButton.OnClick += NoDealButton_OnClick;
	}

	/// <summary>
	/// Begin is not gated by ready, so it raises OnBegin on every click.
	/// </summary>
	void BeginButton_OnClick()
	{
		if (OnBegin != null)
		{
			OnBegin();
		}
	}

	void DealButton_OnClick()
	{
		if (!ready)
		{
			return;
		}
		ready = false;
		if (OnTakeDeal != null)
		{
			OnTakeDeal();
		}
	}

	void NoDealButton_OnClick()
	{
		if (!ready)
		{
			return;
		}
		ready = false;
		if (OnPassDeal != null)
		{
			OnPassDeal();
		}
	}

	/// <summary>
	/// Switches back to the intro panel and shows the offer range with the tries count.
	/// </summary>
	public void SetOfferInfo(double low, double high, int tries)
	{
		IntroPanel.SetActive(true);
		OfferPanel.SetActive(false);

		RangeText.text = Util.CreditFormat(low) + " - " + Util.CreditFormat(high);
		RangeText.Commit();
		SetTries(tries);
	}

	public void SetCurrentOffer(double value, int tries)
	{
		IntroPanel.SetActive(false);
		OfferPanel.SetActive(true);
		DealButton.gameObject.SetActive(true);
		// No Deal appears only while more than one offer remains: with tries 3 both buttons show,
		// with tries 1 only Deal does.
		NoDealButton.gameObject.SetActive(tries > 1);

		OfferText.text = Util.CreditFormat(value);
		OfferText.Commit();
		SetTries(tries);

		// Answers are enabled only after the offer text and buttons are in place.
		ready = true;
	}

	/// <summary>
	/// Clears ready and hides both buttons so no further answer can be given during the completion
	/// sequence.
	/// </summary>
	public void CompleteBonus(double amount)
	{
		ready = false;
		DealButton.gameObject.SetActive(false);
		NoDealButton.gameObject.SetActive(false);

		WinningText.text = Util.CreditFormat(amount);
		WinningText.Commit();

		StartCoroutine(CompletionAnimation(amount));
	}

	/// <summary>
	/// About four seconds in total: the coin sound, 1 s, the reward dialog, 3 s, then OnComplete.
	/// </summary>
	IEnumerator CompletionAnimation(double amount)
	{
		SlotsAudioManager.Instance.PlaySound("GetCoin", MachineName, 1.0f);

		yield return new WaitForSeconds(1f);

		GameLogic.DisplayFreeSpinDialog(amount);

		yield return new WaitForSeconds(3f);

		if (OnComplete != null)
		{
			OnComplete();
		}
	}

	/// <summary>
	/// RangeText and TriesText keep their values; the next SetOfferInfo overwrites them.
	/// </summary>
	public void Reset()
	{
		ready = false;
		IntroPanel.SetActive(true);
		OfferPanel.SetActive(false);

		OfferText.text = string.Empty;
		OfferText.Commit();
		WinningText.text = string.Empty;
		WinningText.Commit();
	}

	void SetTries(int tries)
	{
		// 1 gives "Last offer", 3 gives "3 offers left".
		TriesText.text = tries == 1 ? "Last offer" : tries + " offers left";
		TriesText.Commit();
	}
}
