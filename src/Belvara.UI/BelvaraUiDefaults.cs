/*
 * Holds fixed UI settings: theme background colours, outbound links, and where the built web front
 * end and its start file are found.
 */
namespace Belvara.UI;

public static class BelvaraUiDefaults
{
    public const string BackgroundColorDark = "#121212";

    public const string BackgroundColorLight = "#f7f7f7";

    public const string WebBackgroundColor = "#FFFFFF";

    public const string FeedbackUrl = "https://product.example/feedback";

    public const string ExampleProjectUrl = "https://git.example/team/example-project.git";

    public const string WhatsNewUrl = "https://product.example/whats-new";

    /// <summary>
    /// Relative path with Windows-style backslash separators.
    /// </summary>
    public const string ContentPath = @"angular\dist\belvara\browser";

    public const string DefaultFile = "index.html";

    public const string IndexUrl = "";
}
