using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A pulsing frame around a symbol, a reel or a super symbol. Origin is the box's corner and Box
/// its size (a negative height reaches down from the corner). Play sizes the frame to the box and
/// pulses it until Stop.
/// </summary>
public class Highlight : MonoBehaviour
{
	public tk2dSlicedSprite Frame;
	public float PulseTime = 0.4f;
	public float PulseAlpha = 0.3f;

	public Vector3 Origin { get; set; }
	public Vector2 Box { get; set; }

	private Tweener pulse;

	private float alpha = 1f;
	public float Alpha
	{
		get { return alpha; }
		set
		{
			alpha = value;
			if (Frame != null)
			{
				Frame.color = new Color(1, 1, 1, value);
			}
		}
	}

	public void Play()
	{
		Stop();

		transform.localPosition = new Vector3(Origin.x + Box.x / 2f, Origin.y + Box.y / 2f, Origin.z);
		if (Frame != null)
		{
			Frame.dimensions = new Vector2(Mathf.Abs(Box.x), Mathf.Abs(Box.y));
		}

		Alpha = 1f;
		pulse = HOTween.To(this, PulseTime, new TweenParms()
			.Prop("Alpha", PulseAlpha)
			.Ease(EaseType.EaseInOutSine)
			.Loops(-1, LoopType.Yoyo));
	}

	public void Stop()
	{
		if (pulse != null)
		{
			pulse.Kill();
			pulse = null;
		}
		Alpha = 1f;
	}

	void OnDestroy()
	{
		Stop();
	}
}
