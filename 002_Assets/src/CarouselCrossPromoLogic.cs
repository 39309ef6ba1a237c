/*
 * Shows a cross-promotion image on a lobby carousel card and reports clicks on it. SetTexture puts
 * a downloaded texture on the card's sprite. A click is passed on to the OnClick handler only
 * after both the handler and Config have been set from outside.
 */
using System;
using UnityEngine;

/// <summary>
/// Logic for a lobby carousel card that represents a video game cross promotion.
/// </summary>
public class CarouselCrossPromoLogic : MonoBehaviour
{
	/// <summary>
	/// Sprite to hookup to the Cross Promo video game image in the prefab.
	/// </summary>
	public tk2dSprite Sprite;

	/// <summary>
	/// Gets or sets the info for the current cross promo.
	/// </summary>
	public Engine.CrossPromotion Config { get; set; }

	/// <summary>
	/// Gets or sets an action to be performed when the cross promo is clicked.
	/// </summary>
	public Action<Engine.CrossPromotion> OnClick { get; set; }

	#region MonoBehaviour

	private void Start()
	{
		tk2dUIItem uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null)
		{
			// The handler checks Config and OnClick when the click happens, not when it is
			// registered, so either can be assigned after Start has run.
			uiItem.OnClick += () =>
			{
				if (OnClick != null && Config != null)
				{
					OnClick(Config);
				}
			};
		}
	}

	#endregion MonoBehaviour

	/// <summary>
	/// Render an image to the prefab.
	/// </summary>
	/// <param name="image">the image to render.</param>
	public void SetTexture(Texture2D image)
	{
		// Builds a one-sprite collection that covers the whole texture and has its pivot at the
		// centre. For example, a 512x256 image gets its pivot at (256, 128).
		tk2dSpriteCollectionData data = tk2dSpriteCollectionData.CreateFromTexture(image, tk2dSpriteCollectionSize.Default(), new string[] { "Image" },
													new Rect[] { new Rect(0, 0, image.width, image.height) }, new Vector2[] { new Vector2(image.width / 2f, image.height / 2f) });
		// The sprite is looked up by the same name given to the collection above, so the two
		// strings must match.
		Sprite.SetSprite(data, "Image");
		// The sprite object is switched on here, so it stays hidden until an image arrives.
		Sprite.gameObject.SetActive(true);
	}
}
