/*
 * Moves an indicator one StepVector further from StartPoisition for each counted step, restoring
 * the count from the user's namespaced resource at Initialize. Complete pulses the goal's scale,
 * and Reset tweens the indicator home.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;
using System.Linq;

public class AdventureIMP : InMachineProgressMeter
{
	public Vector3 StartPoisition;
	public Vector3 StepVector;

	public GameObject Indicator;
	public GameObject Goal;

	public ParticleSystem IndicatorMoveVFX;

	//Implementation
	protected int m_count;

	public override void Initialize(string machineName)
	{
		base.Initialize(machineName);

		IndicatorMoveVFX.Stop();

		// Position is StartPoisition + m_count * StepVector; e.g. a count of 3 places it three
		// steps out.
		m_count = (int) UserManager.Instance.User.GetResource(NamespacedResource).Count;
		if (m_count > 0)
			HOTween.To(Indicator.transform, StepAnimationTime, "localPosition", StartPoisition + m_count * StepVector);
	}

	public override void IncrementIndicator()
	{
		++m_count;

		MoveIndicator();
	}

	protected virtual void MoveIndicator()
	{
		IndicatorMoveVFX.Play();
		SlotsAudioManager.Instance.PlaySound("InMachineProgress", m_machineName, 1f, 0f);

		// Kills any running tween on the indicator so rapid increments retarget it instead of
		// overlapping.
		HOTween.Kill(Indicator.transform);

		var sequence = new Sequence(new SequenceParms()
			.OnComplete(()=>
						{
							IndicatorMoveVFX.Stop();
						}));
		sequence.Append(HOTween.To(Indicator.transform, StepAnimationTime, "localPosition", StartPoisition + m_count * StepVector));
		sequence.Play();
	}

	public override void Complete()
	{
		StartCoroutine(CompletionAnimation());
	}

	protected virtual IEnumerator CompletionAnimation()
	{
		Tweener t = HOTween.To(
			Goal.transform, 
			1, 
			new TweenParms().
			Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).
			Loops(-1));
		t.loopType = LoopType.Yoyo;

		yield return new WaitForSeconds(CompletionAnimationTime);

		HOTween.Kill(Goal.transform);

		yield return null;
	}

	public override void Reset()
	{
		// Duration scales with the steps travelled, e.g. 4 steps take four times
		// StepAnimationTime; the count is cleared only after the tween is built from it.
		HOTween.To(Indicator.transform, StepAnimationTime * m_count, "localPosition", StartPoisition);
		m_count = 0;
	}
}
