using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A short text (e.g. "+500 Credits") that rises from a point and fades away, then removes itself.
/// Instantiate the prefab, then Fire it once. SmallMode draws it at a smaller size, for texts
/// fired from a button inside a dialog.
/// </summary>
public class FlyupText : MonoBehaviour
{
	public tk2dTextMesh Text;
	public float RiseDistance = 120f;
	public float Duration = 1.5f;
	public float SmallScale = 0.6f;

	public bool SmallMode { get; set; }

	private float alpha = 1f;
	public float Alpha
	{
		get { return alpha; }
		set
		{
			alpha = value;
			if (Text != null)
			{
				Text.color = new Color(1, 1, 1, value);
			}
		}
	}

	public void Fire(string text, Vector3 position)
	{
		if (Text == null)
		{
			Text = GetComponentInChildren<tk2dTextMesh>();
		}
		Text.text = text;
		Text.Commit();

		transform.position = position;
		if (SmallMode)
		{
			transform.localScale = new Vector3(SmallScale, SmallScale, SmallScale);
		}
		Alpha = 1f;

		// rise for the whole time, and fade out over the second half
		HOTween.To(transform, Duration, new TweenParms()
			.Prop("position", position + new Vector3(0, RiseDistance, 0))
			.Ease(EaseType.EaseOutQuad));
		HOTween.To(this, Duration * 0.5f, new TweenParms()
			.Prop("Alpha", 0f)
			.Delay(Duration * 0.5f)
			.OnComplete(() => { Destroy(gameObject); }));
	}
}
