/*
 * Builds a scrolling help and paytable panel from a slot config, and closes it with a play button.
 * BuildDialog walks config.PaytableLayout and skips entries whose experiment variant does not
 * match the user's. It stacks separators and text or symbol rows under Content from the top down.
 * Symbol rows take their label from GenerateSymbolText, which lists every payout of that symbol
 * scaled by the config multiplier. PlayButton closes the dialog and then raises OnPlayClicked.
 */
using System;
using Engine;
using UnityEngine;

public class HelpDialog : DialogView {
	public event Action OnPlayClicked;

	public LoadingPanelEntry LoadingPanelEntryPrefab;
	public GameObject LoadingPanelSeperatorPrefab;

	public GameObject Content;
	public tk2dUIScrollableArea Scroll;
	public tk2dUIItem PlayButton;

	private void Start(){
		PlayButton.OnClick += PlayButton_OnClick;
	}

	private void PlayButton_OnClick(){
		Close();

		if(OnPlayClicked != null){
			OnPlayClicked();
		}
	}

	public void BuildDialog(SlotConfig config, tk2dSpriteCollectionData spriteSource){
		if(config.PaytableLayout != null){
			// Running y position of the next item in Content's local space. Each row lowers it by
			// 70 and each separator by 20 (10 above, 10 below).
			float height = 70;
			int count = 0;
			foreach(var entry in config.PaytableLayout){
				// Entries with no experiment always show; otherwise only the entry whose variant
				// matches the user's assigned one is added.
				if(string.IsNullOrEmpty(entry.Experiment) || UserManager.Instance.GetExperiment(entry.Experiment) == entry.Variant){
					float ratio = 1f;
					float offset = 0f;
					int ix = 1;
					int count2 = 1;

					switch(entry.Type){
						case "Seperator":
							height -= 10;
							GameObject seperator = (GameObject)UnityEngine.Object.Instantiate(LoadingPanelSeperatorPrefab);
							seperator.transform.parent = Content.transform;
							seperator.transform.localPosition = new Vector3(127, height, -5);
							height -= 10;
							break;
						case "Text":

							var entryObject = (LoadingPanelEntry)UnityEngine.Object.Instantiate(LoadingPanelEntryPrefab);
							entryObject.Text.text = entry.Text;
							entryObject.Text.Commit();

							string frameName = entry.Image;

							// An image of the form name:index:count keeps one of count equal bands
							// of the sprite. For example, frame:2:4 gives ratio 0.25 and offset 1
							// - 0.25*2 = 0.5, so the clip keeps the band starting at 0.5. The
							// sprite also moves by size/count*(index-0.5) - size/2, here -0.125 of
							// its height.
							if(entry.Image.Contains(":")){
								var split = entry.Image.Split(':');

								frameName = split[0];
								ix =  Convert.ToInt32(split[1]);
								count2 = Convert.ToInt32(split[2]);

								ratio = 1f / count2;
								offset = 1f - ratio * ix;

								entryObject.Sprite.SetSprite(spriteSource, frameName		);
								entryObject.Sprite.transform.localPosition = new Vector3(entryObject.Sprite.transform.localPosition.x, entryObject.Sprite.transform.localPosition.y - (entryObject.Sprite.GetBounds().size.y / 2) + (entryObject.Sprite.GetBounds().size.y / count2) * (ix - 0.5f), entryObject.Sprite.transform.localPosition.z);
							} else { 
								entryObject.Sprite.SetSprite(spriteSource, frameName);
							}

							// Without an index suffix, ratio stays 1 and offset stays 0, so the
							// clip rect covers the whole sprite.
							entryObject.Sprite.ClipRect = new Rect(0, offset, 1, 1 * ratio);

							// Scales the visible part so its larger side becomes 7.5 units. It
							// uses the width by default, or the clipped height (height * ratio)
							// when that is taller.
							var scale = 75f * (1f / 10) / entryObject.Sprite.GetBounds().size.x;
							if(entryObject.Sprite.GetBounds().size.y * ratio > entryObject.Sprite.GetBounds().size.x){
								scale = 75f * (1f / 10) / (entryObject.Sprite.GetBounds().size.y * ratio);
							}
							entryObject.Sprite.scale = new Vector3(scale, scale, scale);

							entryObject.transform.parent = Content.transform;
							entryObject.transform.localPosition = new Vector3(133, height, -5);
							height -= 70;
							count++;
							break;
						// Same layout and clipping as Text rows, but the label lists this symbol's
						// payouts.
						case "Symbol":
							var returnObject = (LoadingPanelEntry)UnityEngine.Object.Instantiate(LoadingPanelEntryPrefab);
							returnObject.Text.text = GenerateSymbolText(entry.Symbol, config);
							returnObject.Text.Commit();

							string frameName2 = entry.Image;
							if(entry.Image.Contains(":")){
								var split = entry.Image.Split(':');

								frameName2 = split[0];
								ix =  Convert.ToInt32(split[1]);
								count2 = Convert.ToInt32(split[2]);

								ratio = 1f / count2;
								offset = 1f - ratio * ix;

								returnObject.Sprite.SetSprite(spriteSource, frameName2);
								returnObject.Sprite.transform.localPosition = new Vector3(returnObject.Sprite.transform.localPosition.x, returnObject.Sprite.transform.localPosition.y - (returnObject.Sprite.GetBounds().size.y / 2) + (returnObject.Sprite.GetBounds().size.y / count2) * (ix - 0.5f), returnObject.Sprite.transform.localPosition.z);
							} else {
								returnObject.Sprite.SetSprite(spriteSource, frameName2);
							}
							returnObject.Sprite.ClipRect = new Rect(0, offset, 1, 1 * ratio);

							var scale2 = 75f * (1f / 10) / returnObject.Sprite.GetBounds().size.x;
							if(returnObject.Sprite.GetBounds().size.y * ratio > returnObject.Sprite.GetBounds().size.x){
								scale2 = 75f * (1f / 10) / (returnObject.Sprite.GetBounds().size.y * ratio);
							}
							returnObject.Sprite.scale = new Vector3(scale2, scale2, scale2);

							returnObject.transform.parent = Content.transform;
							returnObject.transform.localPosition = new Vector3(133, height, -5);
							height -= 70;
							count++;
							break;
					}
				}
			}

			// Scroll length grows by 100 per text or symbol row; separators add nothing.
			Scroll.ContentLength = count * 100;
		}
	}

	/// <summary>
	/// Returns one line per payout of this symbol, in Payouts order. For example, count 3 and
	/// amount 5 with the default multiplier give "3x = " followed by Util.CreditFormat(50). A null
	/// symbol or no matching payout gives an empty string.
	/// </summary>
	public string GenerateSymbolText(Symbol symbol, SlotConfig slot){
		if(symbol != null){
			string returnString = string.Empty;

			var count = 0;
			var multiplier = slot.HelpDialogMultiplier;
			// A zero or negative HelpDialogMultiplier falls back to 10.
			if(multiplier <= 0){
				multiplier = 10;
			}

			foreach(var payout in slot.Payouts){
				if(payout.Symbol == symbol){
					if(count > 0){
						returnString += "\n";	
					}
					returnString += payout.Count + "x = " + Util.CreditFormat((payout.Amount * multiplier));
					count++;
				}
			}

			return returnString;
		}

		return string.Empty;
	}
}
