using System;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A collectible (diamond, coin, resource icon) that bursts out to a spot inside an area around
/// where it was spawned, then flies to its target (a HUD counter) and dies there. OnDie is raised
/// when it arrives, so the counter it flew to can update.
/// </summary>
public class Doober : MonoBehaviour
{
	public float BurstTime = 0.3f;
	public float FlyTime = 0.6f;

	public event Action OnDie;

	public GameObject Target { get; private set; }

	private Sequence flight;

	/// <summary>
	/// Starts the flight. area is relative to the spawn point (its height may be negative); with
	/// an empty area the doober flies straight from where it is.
	/// </summary>
	public void UseTarget(GameObject target, Rect area)
	{
		Target = target;

		Vector3 start = transform.position;
		Vector3 burst = start + new Vector3(
			area.x + UnityEngine.Random.Range(0f, 1f) * area.width,
			area.y + UnityEngine.Random.Range(0f, 1f) * area.height,
			0);

		flight = new Sequence();
		if (area.width != 0 || area.height != 0)
		{
			flight.Append(HOTween.To(transform, BurstTime, new TweenParms()
				.Prop("position", burst)
				.Ease(EaseType.EaseOutQuad)));
		}
		if (target != null)
		{
			flight.Append(HOTween.To(transform, FlyTime, new TweenParms()
				.Prop("position", target.transform.position)
				.Ease(EaseType.EaseInQuad)));
		}
		flight.AppendCallback(Die);
		flight.Play();
	}

	private void Die()
	{
		flight = null;
		if (OnDie != null)
		{
			OnDie();
		}
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		if (flight != null)
		{
			flight.Kill();
			flight = null;
		}
	}
}
