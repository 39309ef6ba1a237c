namespace GoogleMobileAds.Api
{
    // Ad positions can be used when creating a BannerView. This determines where an
    // ad will be placed on the screen.
    public enum AdPosition
    {
        // Positions the advertisement at the top of the screen.
        Top,

        // Positions the advertisement at the bottom of the screen.
        Bottom,

        // Positions the advertisement at the top left of the screen.
        TopLeft,

        // Positions the advertisement at the top right of the screen.
        TopRight,

        // Positions the advertisement at the bottom left of the screen.
        BottomLeft,

        // Positions the advertisement at the bottom right of the screen.
        BottomRight
    }
}
