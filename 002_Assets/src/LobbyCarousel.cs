/*
 * Builds the lobby carousel and scrolls it. Populate instantiates one prefab per configured item,
 * chosen through PrefabMapping, and filters items by experiment variant. It drops cross-promo and
 * sale cards that have nothing to show, places the rest one Spacing apart in the scroll area and
 * wires their click logging. It then starts a timer that moves one card forward every
 * DisplayDuration unless an arrow moved it recently. Both the arrows and the timer go through
 * TryAdvancePage, which works out the current card from the container's position, wraps around at
 * either end and tweens to the new card.
 */
using Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Scripts to display the scrolling carousel of featured machines to play in the lobby, mapped to a structure known as
/// a Lobby Card, to display the machine name, level unlock, jackpot values, etc.
/// </summary>
public class LobbyCarousel : MonoBehaviour
{
	/// <summary>
	/// Reference to the scrollable area that gets the list of lobby cards - determines
	/// how this class is capable of moving the lobby cards (linearly) back-n-forth.
	/// </summary>
	public tk2dUIScrollableArea ScrollArea;

	/// <summary>
	/// Mesh to be clicked on to shift the lobby cards to the "left" (since the scroller is linear).
	/// </summary>
	public tk2dUIItem LeftScrollArrow;

	/// <summary>
	/// Mesh to be clicked on to shift the lobby cards to the "right" (since the scroller is linear).
	/// </summary>
	public tk2dUIItem RightScrollArrow;

	/// <summary>
	/// Mapping of type of carousel item to the prefab that represents that type in the lobby - this allows us to easily
	/// create new types of carousel items, if needed (for example: a bonus/jackpot CTA button).
	/// </summary>
	public CarouselPrefabMap[] PrefabMapping;

	/// <summary>
	/// Gets or sets a callback when a cross promo item in the carousel it clicked.
	/// </summary>
	public Action<Engine.CrossPromotion> OnCrossPromoClick { get; set; }

	/// <summary>
	/// Gets or sets a flag indicating if the carousel is scrolling.
	/// </summary>
	private bool IsScrolling { get; set; }

	/// <summary>
	/// Gets or sets the cards (various types) in the carousel.
	/// </summary>
	private List<GameObject> Cards { get; set; }

	/// <summary>
	/// Gets or sets the cross promo card in the carousel.
	/// </summary>
	private CarouselCrossPromoLogic CrossPromoCard { get; set; }

	/// <summary>
	/// Gets or sets the last time the carousel has advanced a card.
	/// </summary>
	private DateTime LastAdvanced { get; set; }

	/// <summary>
	/// Gets or sets the amount of time each carousel card will display.
	/// </summary>
	private static TimeSpan DisplayDuration = TimeSpan.FromSeconds(6);

	/// <summary>
	/// The spacing between the carousel cards (how much wider do we need to make it to fit the 3 lobby cards).
	/// </summary>
	public float Spacing = 18;

	#region MonoBehaviour

	private void Start()
	{

	}

	#endregion MonoBehaviour

	/// <summary>
	/// Overrides the cross promo image in the prefab.
	/// </summary>
	/// <param name="crossPromo">config with game details.</param>
	/// <param name="texture">the image to be rendered in the prefab.</param>
	public void SetCrossPromoImage(Engine.CrossPromotion crossPromo, Texture2D texture)
	{
		// This only takes effect after Populate has created a cross-promo card; earlier calls are
		// ignored. Setting Config also enables that card's click forwarding.
		if (CrossPromoCard != null)
		{
			CrossPromoCard.Config = crossPromo;
			CrossPromoCard.SetTexture(texture);
		}
	}

	/// <summary>
	/// Sets up the carousel to display a card for each type of result.
	/// </summary>
	/// <param name="carouselItems">list of configurations that contain ordering in card, type of cards to display, etc.</param>
	public void Populate(List<LobbyCarouselItem> carouselItems)
	{
		// no results, just return
		if (carouselItems == null)
		{
			return;
		}

		// carousel already populated - probably never happen, but there is nothing to do
		if (Cards != null)
		{
			// This guard means the cards and arrow handlers are only ever set up once, so the
			// handlers are never added twice.
			return;
		}

		// no card container area to populate - nothing to do
		if (ScrollArea == null)
		{
			return;
		}

		Cards = new List<GameObject>();
		float widthOffset = 0;
		foreach (Engine.LobbyCarouselItem carouselItem in carouselItems)
		{
			if (carouselItem == null)
			{
				continue;
			}

			GameObject prefab = null;
			// The first mapping with a matching type wins. Items with no mapping are logged and
			// skipped.
			foreach (CarouselPrefabMap prefabMap in this.PrefabMapping)
			{
				if (prefabMap.CarouselType == carouselItem.CarouselType)
				{
					prefab = prefabMap.Prefab;
					break;
				}
			}

			if (prefab == null)
			{
				Debug.LogError("Unable to find carousel prefab for " + carouselItem.CarouselType.ToString());
				continue;
			}

			if (!string.IsNullOrEmpty(carouselItem.Experiment))
			{
				int variant = UserManager.Instance.GetExperiment(carouselItem.Experiment);
				// A Variant of -1 shows the card for any variant except 0. Any other value shows
				// it only when it equals the user's variant; for example, Variant 2 shows the card
				// only to users in variant 2.
				if (carouselItem.Variant == -1)
				{
					if (variant == 0)
					{
						continue;
					}
				}
				else if (carouselItem.Variant != variant)
				{
					continue;
				}
			}

			GameObject cardItem = GameObject.Instantiate(prefab) as GameObject;
			cardItem.transform.parent = ScrollArea.contentContainer.transform;
			// Cards sit at 0, Spacing, 2×Spacing and so on. With Spacing 18, three cards land at x
			// = 0, 18 and 36.
			cardItem.transform.localPosition = new Vector3(widthOffset, 0, 0);

			if (carouselItem.CarouselType == Engine.CarouselType.XPromo)
			{
				Engine.CrossPromotion crossPromo;
				if (!LobbyBaseBehaviour.TryGetCrossPromo(out crossPromo))
				{
					// Delete the card from the carousel
					GameObject.Destroy(cardItem);
					// Cards destroyed here skip the Add and the offset step below, so they leave
					// no gap in the row.
					continue;
				}

				CrossPromoCard = cardItem.GetComponent<CarouselCrossPromoLogic>();
				if (CrossPromoCard != null)
				{
					CrossPromoCard.OnClick += (p) =>
					{
						StatsManager.Instance.LogEvent(eventName: "clickCarousel", 
																parameters: new System.Collections.Generic.Dictionary<string, object>
																{ 
																	{"item", "CrossPromo"}
																});
						
						if (OnCrossPromoClick != null)
						{
							OnCrossPromoClick(p);
						}
					};
				}
			}
			else if (carouselItem.CarouselType == Engine.CarouselType.Sales)
			{
				if (SaleManager.Instance.ActiveSale == null)
				{
					// Delete the card from the carousel
					GameObject.Destroy(cardItem);
					continue;
				}

				SaleLobbyLogic saleLogic = cardItem.GetComponent<SaleLobbyLogic>();
				if (saleLogic != null && saleLogic.SaleButton != null)
				{
					saleLogic.SaleButton.OnClick += () => 
					{
						StatsManager.Instance.LogEvent(eventName: "clickCarousel", 
												parameters: new System.Collections.Generic.Dictionary<string, object>
												{ 
													{"item", "Sale"}
												});
					};
				}
			}

			Cards.Add(cardItem);
			// widthOffset ends as cards × Spacing. For example, three cards give 54, which becomes
			// ContentLength.
			widthOffset += Spacing;
		}

		if (ScrollArea != null)
		{
			// PageSize equals Spacing, which is what lets TryAdvancePage turn the container
			// position into a card index.
			ScrollArea.PageSize = Spacing; 
			ScrollArea.ContentLength = widthOffset;

			if (widthOffset > 0)
			{
				// With no cards the timer never starts, and arrow clicks return early because
				// Cards is empty.
				StartCoroutine(UpdateCarousel());
			}
		}

		if (this.LeftScrollArrow != null)
		{
			this.LeftScrollArrow.OnClick += () =>
			{
				TryAdvancePage(-1);
			};
		}

		if (this.RightScrollArrow != null)
		{
			this.RightScrollArrow.OnClick += () =>
			{
				TryAdvancePage(1);
			};
		}
	}

	/// <summary>
	/// Will advance the carousel by one card automatically, every X seconds, without player input.
	/// </summary>
	/// <returns>completion.</returns>
	private IEnumerator UpdateCarousel()
	{
		while (true)
		{
			// The wait is measured in scaled game time, while the check below uses wall-clock
			// time. LastAdvanced starts at DateTime.MinValue, so the first tick always advances.
			yield return new WaitForSeconds((float)LobbyCarousel.DisplayDuration.TotalSeconds);

			// An arrow click less than DisplayDuration ago resets LastAdvanced, so the timer skips
			// this tick and the card stays for another full period.
			if (DateTime.Now - LastAdvanced >= LobbyCarousel.DisplayDuration)
			{
				TryAdvancePage(1);
			}
		}
	}

	/// <summary>
	/// Tries to advance the carousel, if it is not already scrolling.
	/// </summary>
	/// <param name="direction">which direction to move the cards (the infinity carousel.</param>
	private void TryAdvancePage(int direction)
	{
		// Clicks during the 0.2 s tween are dropped, not queued.
		if (IsScrolling)
		{
			return;
		}

		if (Cards == null || Cards.Count == 0 || ScrollArea == null)
		{
			return;
		}

		Transform t = ScrollArea.contentContainer.transform;

		// figure out the index of the current lobby card based on offset
		int currentIndex = (int)Mathf.Round(-t.localPosition.x / ScrollArea.PageSize);

		// advance to the next one
		int newIndex = currentIndex + direction;

		// double-sandwitch loop around
		if (newIndex >= Cards.Count)
		{
			// Moving past the last card wraps to the first, and moving before the first wraps to
			// the last. For example, with 3 cards, index 2 plus 1 becomes 0.
			newIndex = 0;
		}
		if (newIndex < 0)
		{
			newIndex = Cards.Count - 1;
		}

		LastAdvanced = DateTime.Now;
		IsScrolling = true;

		// move it over to the next card by shifting by X offset
		HOTween.To(t, 0.2f, new TweenParms()
				.Prop("localPosition", new Vector3(-newIndex * ScrollArea.PageSize, t.localPosition.y, t.localPosition.z))
				.OnComplete((t2) => { IsScrolling = false; }));
	}

	/// <summary>
	/// Specifies a mapping between a type of carousel item (example: a Featured Machine item) to a prefab (example: LobbyCarouselItem).
	/// </summary>
	[Serializable]
	public class CarouselPrefabMap
	{
		/// <summary>
		/// The type of item that we are rendering in the carousel.
		/// </summary>
		public Engine.CarouselType CarouselType;

		/// <summary>
		/// The prefab to instantiate in the actual scene.
		/// </summary>
		public GameObject Prefab;
	}
}
