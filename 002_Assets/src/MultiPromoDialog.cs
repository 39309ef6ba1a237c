/*
 * Fills the cross-promotion dialog's tiles from the preloaded promo entries, at most eight. For
 * each tile it builds a sprite from the entry's texture, wires a click that logs, counts, opens
 * the tracked link and closes the dialog, and logs a view. After the loop the per-promo view
 * counter goes up once. Any exception during setup closes the dialog; the close button is wired in
 * every case.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Engine;

public class MultiPromoDialog : DialogView
{	
	public List<MultiPromoEntryElement> Elements;
	public tk2dUIItem CloseButton;	
	
	void Start()
	{
		if(MultiPromoConfig.Instance.Preloaded)
		{
			try 
			{
				int index = 0;
				
				foreach (var entry in MultiPromoConfig.Instance.ValidMultiPromo.Entries)
				{					
		    		Texture texture = MultiPromoConfig.Instance.GetImageForEntry(entry);
					// Wraps the whole texture as a one-sprite collection with its anchor at the
					// centre; a 200x100 texture gets its anchor at (100, 50).
					tk2dSpriteCollectionData collectionData = tk2dSpriteCollectionData.CreateFromTexture(texture,tk2dSpriteCollectionSize.Default(),
					new string[1]{"Image"},
					new Rect[1]{new Rect(0,0,texture.width,texture.height)},
					new Vector2[1]{new Vector2(texture.width/2f,texture.height/2f)});
                    
		    		// Tile i takes entry i, so Elements needs as many items as entries, up to
		    		// eight; a shorter list throws and the catch closes the dialog.
		    		Elements[index].GetComponent<tk2dSprite> ().SetSprite (collectionData, "Image");	

		            // Copies give each click closure its own entry and position; under older C#
		            // rules a foreach variable is shared by all iterations.
		            var currentEntry = entry;
					int entryIndex = index;
					Elements[index].OnClick += () => 
					{
						StatsManager.Instance.LogEvent("MultiPromoClick", new Dictionary<string, object> { { "promoID", MultiPromoConfig.Instance.ValidMultiPromo.PromoID } , 
							{"entryID", currentEntry.EntryID}, {"position", entryIndex}, {"version", "V_2.0"} });
						// The click count is kept on the user as a resource keyed by promo id and
						// saved right away.
						UserManager.Instance.User.GetResource("MPromoClick_" + MultiPromoConfig.Instance.ValidMultiPromo.PromoID).Count++;
						UserManager.Instance.Save(true);
						string newLinkUrl = Util.SetAdjustParams(currentEntry.LinkURL, campaign: MultiPromoConfig.Instance.ValidMultiPromo.PromoID, 
						                                         adgroup: currentEntry.EntryID, creative: null);
						Application.OpenURL(newLinkUrl); 
						CloseDialog();
					};

					StatsManager.Instance.LogEvent("MultiPromoView", new Dictionary<string, object> { { "promoID", MultiPromoConfig.Instance.ValidMultiPromo.PromoID } , 
						{"entryID", currentEntry.EntryID}, {"position", entryIndex}, {"version", "V_2.0"} });

					index++;
					
		    		// With ten entries, positions 0 to 7 are shown and logged, then the loop
		    		// stops.
		    		if(index == 8) 
					{
						break;
					}
		    	}
		    	
				UserManager.Instance.User.GetResource("MPromoView_" + MultiPromoConfig.Instance.ValidMultiPromo.PromoID).Count++;
			} 
			catch (Exception) 
			{
		    	//We didn't get the textures for some reason, stop trying and remove dialog.
		    	CloseDialog();
		    }
		}
		
		// Wired outside the try, so the close button works even when the dialog was not filled.
		CloseButton.OnClick += CloseDialog;
	}
	
	void CloseDialog()
	{	
		Close();
	}
}
