using UnityEngine;

/// <summary>
/// A small count badge on a button (e.g. the number of gifts waiting). Show puts the count in the
/// badge and makes it visible, or hides the badge when nothing is left to count; Hide hides it.
/// </summary>
public class UIBadge : MonoBehaviour
{
	public tk2dTextMesh CountText;

	public int Count { get; private set; }

	public void Show(int count)
	{
		Count = count;
		if (CountText != null)
		{
			CountText.text = count.ToString();
			CountText.Commit();
		}
		gameObject.SetActive(count > 0);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
