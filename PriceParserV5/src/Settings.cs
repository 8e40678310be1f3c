using System.Configuration;

namespace PriceParserV5
{
    /// <summary>
    /// The user's program settings: language (0 German, 1 English), theme, and whether the
    /// settings of an earlier version still need to be taken over.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("0")]
        public int Language
        {
            get => (int)this[nameof(Language)];
            set => this[nameof(Language)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("LightGray")]
        public string Theme
        {
            get => (string)this[nameof(Theme)];
            set => this[nameof(Theme)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpgradeRequired
        {
            get => (bool)this[nameof(UpgradeRequired)];
            set => this[nameof(UpgradeRequired)] = value;
        }
    }
}
