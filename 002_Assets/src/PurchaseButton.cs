/*
 * One selectable row of the purchase list. Setup fills in its amounts and price and sets its ID
 * and selection. A tap raises OnSelected with ID, and the owner decides which row becomes
 * Selected.
 */
using System;
using UnityEngine;

public class PurchaseButton : MonoBehaviour
{
	public tk2dSlicedSprite Bar;
	public tk2dSprite Checkbox;
	public tk2dTextMesh Base;
	public tk2dTextMesh Percentage;
	public tk2dTextMesh Final;
	public tk2dTextMesh Cost;

	public string ID;

	private bool selected;

	public event Action<string> OnSelected;

	// Use this for initialization
	void Start ()
	{
		GetComponent<tk2dUIItem>().OnClick += PurchaseButton_OnClick;
	}

	void PurchaseButton_OnClick()
	{
		if(OnSelected != null)
		{
			OnSelected(ID);
		}
	}

	public bool Selected
	{
		// Selecting swaps the bar and checkbox sprites and changes the price text's color;
		// deselecting restores the other set.
		set
		{
			selected = value;
			if(selected)
			{
				Bar.SetSprite("buy_bar_select");
				Checkbox.SetSprite("buy_check_yes");
				Cost.color = new Color(0.015f, 0.275f, 0.024f);
			}
			else
			{
				Bar.SetSprite("buy_bar_unselect");
				Checkbox.SetSprite("buy_check_no");
				Cost.color = new Color(0.43f, 0.184f, 0.03f);
			}
		}

		get
		{
			return selected;
		}
	}

	public void Setup(String id, float baseAmount, float percent, float final, float cost, bool startSelected)
	{
		Base.text = Util.CreditFormat(baseAmount, false, false, Util.DecimalFormat.NoDecimals);
		Percentage.text = Util.CreditFormat(percent, false, false, Util.DecimalFormat.NoDecimals) + "% FREE";
		Final.text = Util.CreditFormat(final, false, false, Util.DecimalFormat.NoDecimals);
		// cost arrives in cents and is divided by 100, so 499 is formatted from 4.99 with decimals
		// shown.
		Cost.text = "$" + Util.CreditFormat(cost / 100d, false, false, Util.DecimalFormat.ShowDecimals);

		Base.Commit();
		Percentage.Commit();
		Final.Commit();
		Cost.Commit();

		ID = id;
		// Going through the setter also applies the matching sprites.
		Selected = startSelected;
	}
}
