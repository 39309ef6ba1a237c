/*
 * Chartboost status-bar handling choices and ad impression error codes.
 */
namespace ChartboostSDK
{
    public enum CBStatusBarBehavior
    {
        Ignore,
        RespectButtons,
        Respect
    }
    public enum CBImpressionError
    {
        Internal = 0,

        InternetUnavailable,

        TooManyConnections,

        WrongOrientation,

        FirstSessionInterstitialsDisabled,

        NetworkFailure,

        NoAdFound,

        /// <summary>
        /// Pinned at 8, so no member has value 7; the members after it continue from 9.
        /// </summary>
        ImpressionAlreadyVisible = 8,

        NoHostActivity,

        UserCancellation,

        InvalidLocation,

        VideoUnAvailable,

        /// <summary>
        /// Pinned at 13, which already follows VideoUnAvailable at 12.
        /// </summary>
        VideoIdMissing = 13,

        ErrorPlayingVideo,

        InvalidResponse,

        AssetsDownloadFailure,

        ErrorCreatingView,

        ErrorDisplayingView,
    };
}
