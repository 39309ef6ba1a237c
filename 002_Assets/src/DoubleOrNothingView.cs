/*
 * Double or nothing screen, shown after a winning spin. The prompts show the winnings at stake and
 * what a right colour (x2) or a right suit (x4) would turn them into. The player takes the
 * winnings or picks a colour or a suit; the engine's card is turned over and the result shown,
 * then the player may go again until the round ends, which shows the outcome and completes.
 * The prefab lives outside the machine, so the view finds the game itself and builds its state
 * machine as soon as it is instantiated.
 */
using System;
using System.Collections;
using Engine;
using UnityEngine;

public class DoubleOrNothingView : BonusView, IBonusView, IView
{
	public tk2dUIItem TakeButton;
	public tk2dUIItem RedButton;
	public tk2dUIItem BlackButton;
	public tk2dUIItem HeartButton;
	public tk2dUIItem ClubButton;
	public tk2dUIItem SpadeButton;
	public tk2dUIItem DiamondButton;

	public tk2dSprite CardSprite;
	public string CardBackSprite;

	public tk2dTextMesh WinningsText;
	public tk2dTextMesh DoubleText;
	public tk2dTextMesh QuadText;
	public tk2dTextMesh ResultText;

	public event Action OnComplete;
	public event Action OnDisplayCompleted;
	public event Action<DoubleOrNothingAction> OnAction;

	bool ready;

	void Awake()
	{
		if (GameLogic == null)
		{
			GameLogic = FindObjectOfType(typeof(GameLogic)) as GameLogic;
		}
		StateMachine = new BonusStateMachine(new DoubleOrNothingMachine(), UserManager.Instance.User, this, GameLogic);
	}

	void Start()
	{
		TakeButton.OnClick += () => Act(new DoubleOrNothingAction { TakeWinnings = true });
		RedButton.OnClick += () => Act(new DoubleOrNothingAction { DoubleSelection = DoubleOrNothingColor.Red });
		BlackButton.OnClick += () => Act(new DoubleOrNothingAction { DoubleSelection = DoubleOrNothingColor.Black });
		HeartButton.OnClick += () => Act(new DoubleOrNothingAction { QuadSelection = DoubleOrNothingCard.Heart });
		ClubButton.OnClick += () => Act(new DoubleOrNothingAction { QuadSelection = DoubleOrNothingCard.Club });
		SpadeButton.OnClick += () => Act(new DoubleOrNothingAction { QuadSelection = DoubleOrNothingCard.Spade });
		DiamondButton.OnClick += () => Act(new DoubleOrNothingAction { QuadSelection = DoubleOrNothingCard.Diamond });
	}

	void Act(DoubleOrNothingAction action)
	{
		if (!ready || OnAction == null)
		{
			return;
		}
		ready = false;
		ResultText.text = string.Empty;
		ResultText.Commit();
		OnAction(action);
	}

	public void UpdatePrompts(double winnings)
	{
		WinningsText.text = Util.CreditFormat(winnings);
		WinningsText.Commit();
		DoubleText.text = Util.CreditFormat(winnings * 2);
		DoubleText.Commit();
		QuadText.text = Util.CreditFormat(winnings * 4);
		QuadText.Commit();
	}

	public void DisplayValue(DoubleOrNothingCard card, bool lost)
	{
		CardSprite.SetSprite("card_" + card.ToString().ToLower());
		ResultText.text = lost ? "No luck!" : "You win!";
		ResultText.Commit();

		StartCoroutine(DisplayAnimation());
	}

	IEnumerator DisplayAnimation()
	{
		yield return new WaitForSeconds(1.5f);

		ready = true;
		if (OnDisplayCompleted != null)
		{
			OnDisplayCompleted();
		}
	}

	public void GameOver(bool lost)
	{
		ready = false;
		ResultText.text = lost ? "Better luck next time!" : "Winnings collected!";
		ResultText.Commit();

		StartCoroutine(CompletionAnimation());
	}

	IEnumerator CompletionAnimation()
	{
		yield return new WaitForSeconds(2f);

		if (OnComplete != null)
		{
			OnComplete();
		}
	}

	public void Reset()
	{
		CardSprite.SetSprite(CardBackSprite);
		ResultText.text = string.Empty;
		ResultText.Commit();
		ready = true;
	}
}
