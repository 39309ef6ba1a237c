/// <summary>
/// Holds the player-facing text for incentive notifications, rate-app prompts and the high-roller
/// entry requirement, as public static strings that can be reassigned at run time. Each incentive
/// has a title, a subtitle and a combined TitleAndSub line. Entries containing {0} are
/// composite-format templates whose placeholder takes a credit count, so whoever formats them must
/// supply that argument.
/// </summary>
public class GameStrings
{
    public static string DailyBonusIncentiveTitle = "Your coin bonus is ready to collect!";
    public static string DailyBonusIncentiveSubtitle = "Come on Down! Get your free coins now!";
    public static string DailyBonusIncentiveTitleAndSub = "You're the next Contestant! Get your free coins now!";

    public static string RetentionIncentiveTitle = "You won {0} FREE bonus credits!";
    public static string RetentionIncentiveSubtitle = "Play and Win!";
    public static string RetentionIncentiveTitleAndSub = "You won {0} FREE bonus credits! Play and Win!";

    public static string NoonIncentiveTitle = "You're the next Contestant!";
    public static string NoonIncentiveSubtitle = "You've been selected to play! Here's {0} free credits!";
    public static string NoonIncentiveTitleAndSub = "You're the next up! Here's {0} free credits!";

    public static string SaleIncentiveTitle = "A sale just started!";
    public static string SaleIncentiveSubtitle = "Play now for great deals on credits!";
    public static string SaleIncentiveTitleAndSub = "A sale just started! Play now for great deals on credits!";

    public static string RateAppDialogText = "Winning big?  Rate the app and keep winning!";
    public static string RateAppFeedbackText = "If you have any suggestions or trouble with the game, please contact us!";
    public static string RateAppRequestText1 = "Love the game? Rate this app 5 stars!";
    public static string RateAppRequestText2 = "5 Star reviews help us keep free updates coming.";

    public static string HighRollerRequirementText = "You require at least {0} credits to enter the Millionaire Deal.";
}
