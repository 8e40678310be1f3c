// Compile stand-in for MessageBoxManager, which relabels the buttons of message boxes through a
// Windows hook. No hook can be set here: the stand-in keeps the captions, and Register and
// Unregister change nothing.

/// <summary>The captions for the Yes, No and Cancel buttons of message boxes.</summary>
public static class MessageBoxManager
{
    public static string Yes { get; set; } = "Yes";

    public static string No { get; set; } = "No";

    public static string Cancel { get; set; } = "Cancel";

    public static void Register()
    {
    }

    public static void Unregister()
    {
    }
}
