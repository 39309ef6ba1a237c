/*
 * Fills in the carousel card that shows what the next level gives. It hides both layouts, finds
 * the level above the user's current one, and formats that level's credit grant. It then looks up
 * the level's optional VIP points. If a bundle is unlocked at that level, it shows the layout with
 * the machine sprite; otherwise it shows the layout with credits only. All of this happens once,
 * in Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Logic for the carousel card that contains the next level/jackpot reward.
/// </summary>
public class CarouselNextLevelLogic : MonoBehaviour
{
	/// <summary>
	/// Prefab for displaying the next level reward if the user does not own a machine (only credits and XP).
	/// </summary>
	public NextLevelDisplay NoMachine;

	/// <summary>
	/// Prefab for displaying the next level reward if the user does own a machine (jackpot machine, credits, and XP).
	/// </summary>
	public NextLevelDisplay WithMachine;

	#region MonoBehaviour

	private void Start()
	{
		// Both layouts start hidden, so exactly one of them is switched on further down.
		if (NoMachine != null && NoMachine.Root != null)
		{
			NoMachine.Root.SetActive(false);
		}
		if (WithMachine != null && WithMachine.Root != null)
		{
			WithMachine.Root.SetActive(false);
		}

		Engine.Level currentLevel = UserManager.Instance.User.Level;
		// Looks for the level numbered one above the current one. For example, a user at level 9
		// gets level 10's rewards.
		Engine.Level nextLevel = Engine.GameConfig.Instance.Levels.FirstOrDefault(l => l.LevelNum == currentLevel.LevelNum + 1);

		// If there is no next level - then the player is at the highest level.
		if (nextLevel == null)
		{
			// At the highest level, the card repeats the current level's rewards instead of
			// showing nothing.
			nextLevel = currentLevel;
		}

		string credits = Util.CreditFormat(nextLevel.CreditGrant, 
			roundToThousands: true, 
			roundToMillions: true,
			decimals: Util.DecimalFormat.OptionalDecimals);

		Engine.Config.VIPPointsConfig vipConfig = null;
		if (Engine.GameConfig.Instance.VIPPoints != null)
		{
			// VIP points are optional. When no entry matches, the VIP text keeps whatever the
			// prefab holds.
			vipConfig = Engine.GameConfig.Instance.VIPPoints.FirstOrDefault(p => p.Level == nextLevel.LevelNum);
		}
		List<Engine.BundleDescription> bundles = UserManager.Instance.User.LastBundleConfig.GetBundles(
			UserManager.Instance.GetExperiment("Bundles"));

		// A bundle whose required Level equals the next level number is a machine unlocked by that
		// level-up. Find returns the first such bundle.
		Engine.BundleDescription bundle = bundles.Find(b => b.Level == nextLevel.LevelNum);

		if (bundle != null)
		{
			WithMachine.Root.SetActive(true);
			// The sprite is chosen by the bundle's name, so the sprite collection must contain a
			// sprite with that exact name.
			WithMachine.Sprite.SetSprite(bundle.Name);
			WithMachine.CreditText.text = credits;
			if (vipConfig != null && WithMachine.VIPText != null)
			{
				WithMachine.VIPText.text = vipConfig.Points.ToString();
			}
		}
		else
		{
			NoMachine.Root.SetActive(true);
			NoMachine.CreditText.text = credits;
			if (vipConfig != null && NoMachine.VIPText != null)
			{
				NoMachine.VIPText.text = vipConfig.Points.ToString();
			}
		}
	}

	#endregion MonoBehaviour
}

/// <summary>
/// Represents the level experience for displaying whats in the next level.
/// </summary>
[Serializable]
public class NextLevelDisplay
{
	/// <summary>
	/// Root reference to the GameObject of the prefab.
	/// </summary>
	public GameObject Root;
	
	/// <summary>
	/// Text mesh to display the amount of credits in the next level.
	/// </summary>
	public tk2dTextMesh CreditText;

	/// <summary>
	/// Text mesh to display the amount of VIP points in the next level (is optional and can be null).
	/// </summary>
	public tk2dTextMesh VIPText;

	/// <summary>
	/// Sprite to display the jackpot machine in the next level (will be null if no next level machine).
	/// </summary>
	public tk2dSprite Sprite;
}
