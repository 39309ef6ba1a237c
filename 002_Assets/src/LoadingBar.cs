/*
 * Progress bar whose Value is clamped to 0–1 and mirrored as the highlight sprite's width.
 */
using UnityEngine;

public class LoadingBar : MonoBehaviour
{
    public tk2dSlicedSprite HighlightSprite;

    private float Percent { get; set; }

    void Start() {
    }

    public float Value
    {
        get
        {
            return Percent;
        }
        set
        {
            if (value > 1.0f)
            {
                value = 1.0f;
            }
            else if (value < 0.0f)
            {
                value = 0.0f;
            }

            Percent = value;

            // Update Progress Bar
            Vector2 dim = this.HighlightSprite.dimensions;
            // Width is the fraction times 100, so 0.35 gives 35; the sprite's height is kept.
            this.HighlightSprite.dimensions = new Vector2(this.Percent * 100f, dim.y);
        }
    }
}
