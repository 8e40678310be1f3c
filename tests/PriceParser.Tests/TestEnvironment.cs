using System.Runtime.CompilerServices;

namespace PriceParser.Tests;

/// <summary>
/// Points the user's profile folders at a temporary one before any test runs, so the general
/// database never lands in the real profile.
/// </summary>
internal static class TestEnvironment
{
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "pp-tests-" + Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void Init()
    {
        Directory.CreateDirectory(Path.Combine(Root, ".config"));
        Environment.SetEnvironmentVariable("HOME", Root);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, ".config"));
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("de-DE");
    }

    /// <summary>A fresh file path in the temporary folder.</summary>
    public static string NewFile(string extension) => Path.Combine(Root, Guid.NewGuid().ToString("N") + extension);
}
