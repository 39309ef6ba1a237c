using System.Collections;
using UnityEngine;

/// <summary>
/// Spawns doobers at its own position and sends them to Target (e.g. the diamonds of the level
/// bar). Emit spreads count doobers evenly over duration seconds; each bursts to a random spot of
/// area (relative to the emitter) before flying to the target.
/// </summary>
public class DooberEmitter : MonoBehaviour
{
	public Doober DooberPrefab;
	public GameObject Target;

	public void Emit(int count, float duration, Rect area)
	{
		StartCoroutine(EmitOverTime(count, duration, area));
	}

	private IEnumerator EmitOverTime(int count, float duration, Rect area)
	{
		float interval = count > 0 ? duration / count : 0f;
		for (int i = 0; i < count; i++)
		{
			Spawn(area);
			if (interval > 0f && i < count - 1)
			{
				yield return new WaitForSeconds(interval);
			}
		}
		yield return null;
	}

	private Doober Spawn(Rect area)
	{
		Doober doober = Instantiate(DooberPrefab, transform.position, Quaternion.identity) as Doober;
		doober.gameObject.SetActive(true);
		doober.UseTarget(Target, area);
		return doober;
	}
}
