/*
 * Shows a one-shot animated background flash. Display activates the object, plays a named clip and
 * mirrors the sprite vertically when direction is false. It then runs a color sequence (fade in,
 * hold, fade out) that deactivates the object when it ends. CancelAnimation stops that sequence
 * and fades out faster.
 */
using Holoville.HOTween;
using UnityEngine;

public class SymbolBGEffect : MonoBehaviour
{
    public tk2dSpriteAnimator Animation;
    private Sequence Seq;

	public void Display(float length, bool direction, string animation)
	{
        // An empty clip name returns before anything is activated or tweened.
        if(string.IsNullOrEmpty(animation))
        {
            return;
        }

        float DURATION_FLASH = 0.2f;

        gameObject.SetActive(true);
        Animation.Play(animation);
        tk2dSprite sprite = GetComponentInChildren<tk2dSprite>();

        if(direction)
        {
            sprite.scale = new Vector3(1, 1, 1);
        }
        else
        {
            sprite.scale = new Vector3(1, -1, 1);
        }

        sprite.color = new Color(1,1,1,0);

        // Killing the earlier sequence keeps two sequences from tweening the same sprite color at
        // once.
        if(Seq != null)
        {
            Seq.Kill();
        }

        Seq = new Sequence();

        Seq.Append(HOTween.To(sprite, DURATION_FLASH, new TweenParms().Prop("color", new Color(1, 1, 1, 1))));
        // The hold is whatever remains after both fades: for length 1 it is 1 - 0.4 = 0.6, so the
        // whole flash lasts one second.
        Seq.AppendInterval(length - DURATION_FLASH * 2);
        Seq.Append(HOTween.To(sprite, DURATION_FLASH, new TweenParms().Prop("color", new Color(1,1,1,0)).OnComplete(() =>
        {
            gameObject.SetActive(false);
        })));

        Seq.Play();
    }

    public void CancelAnimation()
    {
        if(Seq != null)
        {
            Seq.Kill();
        }

        HOTween.To(Animation.GetComponent<tk2dSprite>(), 0.1f, new TweenParms().Prop("color", new Color(1,1,1,0)).OnComplete(() => gameObject.SetActive(false)));
    }

    void OnDestroy()
    {
        Animation = null;
    }
}
