/*
 * Abstract base for a per-machine progress indicator: Initialize records the machine name and
 * builds a resource key from it, and subclasses supply the step, completion and reset animations.
 */
using UnityEngine;

public abstract class InMachineProgressMeter : MonoBehaviour {
    public const string MACHINE_PROGRESSION_RESOURCE_PREFIX = "BonusFragment";

    public float StepAnimationTime;
    public float CompletionAnimationTime;
    public float ResetAnimationTime;

    public bool UseAnteResource;

    protected string m_machineName;
    public DooberEmitter DooberEmitter;
    public string NamespacedResource {
        get;
        private set;
    }

    public virtual void Initialize(string machineName) {
        m_machineName = machineName;
        // For machine "X" the key is "BonusFragmentX", or "BonusFragmentXAnte" when
        // UseAnteResource is set.
        NamespacedResource = MACHINE_PROGRESSION_RESOURCE_PREFIX + machineName + (UseAnteResource? "Ante":string.Empty);
    }

    public abstract void IncrementIndicator();
    public abstract void Complete();
    public abstract void Reset();
}
