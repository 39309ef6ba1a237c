/*
 * Focus emphasis styles: bright, flash, animation, or flash with animation.
 */
using UnityEngine;

public enum FocusLevel
{
    Bright,
    Flash,
    Animation,
    FlashAnimation
}
