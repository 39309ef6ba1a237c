/*
 * Flies this object onto a board position over 1.5 seconds and then destroys it. X and Z move
 * linearly while Y eases in and out in a separate tween, so the path bends.
 */
using Holoville.HOTween;
using System;
using UnityEngine;

public class SwapAnimationDoober : MonoBehaviour
{
	public virtual void SetTarget(Vector3 pos)
	{
		float xpos;
		if(pos.x >= 0f)
		{
			xpos = -550f;
		}
		else
		{
			xpos = 550f;
			base.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		// Starts 550 units out on the opposite side of each axis and 600 lower on z; for example,
		// target (200, -100, 50) starts at (-550, 550, -550).
		float ypos = (!(pos.y >= 0f)) ? 550f : -550f;
		XPos = xpos;
		YPos = ypos;
		ZPos = pos.z - 600f;
		this.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		// Hotween the object to the specified position
		HOTween.To(this, 1.5f, new TweenParms().Prop("XPos", pos.x).Prop("ZPos", pos.z).Ease(EaseType.Linear).OnComplete(delegate()
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}));
		HOTween.To(this, 1.5f, new TweenParms().Prop("YPos", pos.y).Ease(EaseType.EaseInOutQuad));
	}

	/// <summary>
	/// HOTween tweens these properties by name, and each setter writes its value into the world
	/// position.
	/// </summary>
	public float XPos
	{
		get
		{
			return xpos;
		}
		set
		{
			xpos = value;
			Vector3 position = base.transform.position;
			position.x = xpos;
			base.transform.position = position;
		}
	}

	public float YPos
	{
		get
		{
			return ypos;
		}
		set
		{
			ypos = value;
			Vector3 position = this.transform.position;
			position.y = ypos;
			this.transform.position = position;
		}
	}

	public float ZPos
	{
		get
		{
			return zpos;
		}
		set
		{
			zpos = value;
			Vector3 position = this.transform.position;
			position.z = zpos;
			this.transform.position = position;
		}
	}

	private float xpos;
	private float ypos;
	private float zpos;
}
