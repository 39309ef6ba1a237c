/*
 * Drives one group of achievement slots, each a sprite whose first child text mesh is its label
 * and whose first child sprite is its icon. Lock, Complete, SetText and OnClick restyle one slot
 * by index and ignore indexes past the list; ShowCompleted swaps the group's in-progress view for
 * its completed one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AchievementGroupUI : MonoBehaviour 
{
	public GameObject CompletedUI;
	public GameObject InProgressUI;
	public List<tk2dSprite> Items;

	// Use this for initialization
	void Start () {
	
	}

	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShowCompleted()
	{
		InProgressUI.SetActive (false);
		CompletedUI.SetActive (true);
	}

	public void Lock(int index)
	{
		if (index >= Items.Count)
			return;

		tk2dSprite sprite = Items[index];
		sprite.SetSprite ("achievement_task_locked");
		GetChild<tk2dTextMesh> (sprite.gameObject).gameObject.SetActive (false);
		// Lock hides the label and icon; Complete shows the label again but only SetText restores
		// the icon, so the dialog calls SetText before Complete.
		tk2dSprite childSprite = GetChild<tk2dSprite> (Items [index].gameObject);
		if (childSprite != null)
			childSprite.gameObject.SetActive (false);
	}

	public void Complete(int index, bool isComplete)
	{
		if (index >= Items.Count)
			return;

		tk2dSprite sprite = Items[index];
		if (isComplete == true) {
			sprite.SetSprite ("achievement_task_finished");
		} else {
			sprite.SetSprite ("achievement_task_active");
		}
		GetChild<tk2dTextMesh> (sprite.gameObject).gameObject.SetActive (true);
	}

	public void SetText(int index, string text, string image = null)
	{
		if (index >= Items.Count)
			return;

		tk2dTextMesh textMesh = GetChild<tk2dTextMesh> (Items [index].gameObject);
		if (textMesh != null)
		{
			textMesh.text = text;
			textMesh.Commit();
		}

		tk2dSprite sprite = GetChild<tk2dSprite> (Items [index].gameObject);
		if (sprite != null)
		{
			if (string.IsNullOrEmpty(image))
			{
				sprite.gameObject.SetActive(false);
            }
			else
			{
                sprite.gameObject.SetActive(true);
				sprite.SetSprite(image);
			}
		}		
	}	

	public void OnClick(int index, System.Action callback)
	{
		if (index >= Items.Count)
			return;

		tk2dUIItem item = Items [index].gameObject.GetComponent<tk2dUIItem> ();

		//NOTE: it's mandatory to `ClearEvents` here! because `Lock` calls new OnClick to notify user
		if (item != null)
		{
			item.ClearEvents();
			item.OnClick += callback;
		}
	}

	/// <summary>
	/// Searches inactive children too and skips the parent's own component: each slot is itself a
	/// tk2dSprite, so without the filter GetChild&lt;tk2dSprite&gt; would return the slot rather
	/// than its icon.
	/// </summary>
	static T GetChild<T>(GameObject parent) where T : MonoBehaviour
	{
		return parent.GetComponentsInChildren<T> (true).FirstOrDefault (s => s.gameObject != parent);
	}
}
