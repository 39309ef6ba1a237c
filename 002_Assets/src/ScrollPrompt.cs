/*
 * Shows a bobbing prompt only while a tk2d scrollable area rests on a chosen page. It listens for
 * page landings, turns opaque and starts an endless up-and-down tween when its page lands, and
 * turns transparent and stops the tween otherwise.
 */
using UnityEngine;
using Holoville.HOTween;

public class ScrollPrompt : MonoBehaviour
{
    public tk2dUIScrollableArea Area;
    public int pageNumber;
    public bool pointingRight;
    bool activated = false;
    Tweener tween = null;
    Vector3 startPos;

    // Use this for initialization
    void Start ()
    {
        // The bob restarts from this position each time, so repeated relative tweens do not drift.
        startPos = this.transform.localPosition;
        if (Area != null) Area.OnPageLanded += Area_OnPageLanded;
        // Page 0 is treated as the page shown at start.
        if(pageNumber == 0)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    void OnDestroy ()
    {
        if (Area != null) Area.OnPageLanded -= Area_OnPageLanded;
    }

    void Area_OnPageLanded (int page)
    {
        if(page == pageNumber)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    public void Activate()
    {
        if (!activated)
        {
            if (tween != null) tween.Kill();

            GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 1f);
            transform.localPosition = startPos;
            // Moves 5 units down relative to the start and, with Yoyo looping forever, back up
            // again, one second each way.
            tween = HOTween.To(transform, 1f, new TweenParms()
                .Prop("localPosition", new Vector3(0,-5,0), true)
                .Loops(-1)
                .Ease(EaseType.EaseInOutSine)
                );
            tween.loopType = LoopType.Yoyo;
            activated = true;
        }
    }

    public void Deactivate()
    {
        if(tween != null) tween.Kill();
        GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);

        activated = false;
    }
}
