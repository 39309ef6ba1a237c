/*
 * Progress meter that shows one GameObject per collected unit. Initialize reads the user's count
 * for the meter's namespaced resource and activates that many meterObjects. Each increment
 * activates the next object, and Reset hides them all and sets the count back to zero. Complete
 * pulses the Goal object in a looping scale tween for CompletionAnimationTime seconds, then kills
 * the tween.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class MeterIMP : InMachineProgressMeter
{
    public GameObject Goal;
    public GameObject[] meterObjects;

    protected int m_count;
    
    public override void Initialize(string machineName)
    {
        base.Initialize(machineName);
        m_count = (int)UserManager.Instance.User.GetResource(NamespacedResource).Count;
        Debug.Log(m_count);
        for (int i = 0; i < m_count; i++ )
        {
            meterObjects[i].SetActive(true);
        }
    }
    
    public override void IncrementIndicator()
    {
        meterObjects[m_count].SetActive(true);
        m_count++;
    }
    
    public override void Complete()
    {
        StartCoroutine(CompletionAnimation());
    }
    
    protected virtual IEnumerator CompletionAnimation()
    {
        // You'll need to wait for logic to complete.
        Tweener t = HOTween.To(Goal.transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Loops(-1));
        // Yoyo makes the endless tween swing between the starting scale and 1.2 and back, instead
        // of snapping back at the start of each loop.
        t.loopType = LoopType.Yoyo;
        
        yield return new WaitForSeconds(CompletionAnimationTime);      
        
        HOTween.Kill(Goal.transform);
        
        yield return null;
    }
    
    public override void Reset()
    {
        foreach(GameObject obj in meterObjects)
        {
            obj.SetActive(false);
        }
        
        m_count = 0;
    }
}
