/// <summary>
/// Transition styles from instant through slide, flip, fades and white flashes, numbered from zero.
/// </summary>
public enum TransitionType
{
    Instant = 0,
    Slide = 1,
    Flip = 2,
    CrossFade = 3,
    FlashWhite = 4,
    FadeBlack = 5,
    FlashWhiteFast = 6
}
