/*
 * A tab with two visual states. Enable shows EnabledState and hides DisabledState, and Disable
 * does the reverse. UIItem is the click target that TabSet listens to.
 */
using UnityEngine;

public class Tab : MonoBehaviour
{
    #region Tab fields

    public tk2dUIItem UIItem;

    public GameObject EnabledState;

    public GameObject DisabledState;

    #endregion

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void Enable() {
        EnabledState.SetActive(true);
        DisabledState.SetActive(false);
    }

    public void Disable() {
        EnabledState.SetActive(false);
        DisabledState.SetActive(true);
    }
}
