/*
 * Gives a screen access to its state machine and a shake effect that tweens its position through
 * three random offsets and back.
 */
using UnityEngine;
using Holoville.HOTween;

public class ScreenBehavior : MonoBehaviour
{
	protected ScreenStateMachine StateMachine;
	public string ScreenType;

	public ScreenStateMachine GetStateMachine()
	{
		return StateMachine;
	}
	
	public void Shake(float delay) {

		Sequence s = new Sequence();
		s.AppendInterval(delay);
		Vector3 startingPos = transform.position;
		// Each offset stays within 10 units in x and y and is zero in z; four 0.1-second steps
		// take 0.4 s after the delay.
		for(int i = 0; i < 3; i++) {
			Vector3 shakeVec = Random.insideUnitSphere;
			shakeVec.z = 0;
			shakeVec.x *= 10f;
			shakeVec.y *= 10f;
			s.Append(HOTween.To (transform,0.1f, new TweenParms().Prop ("position", startingPos + shakeVec)));
		}
		s.Append(HOTween.To (transform,0.1f, new TweenParms().Prop ("position", startingPos)));
		s.Play();
	}
}
