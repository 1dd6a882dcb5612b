/*
 * Typed user settings: each property reads and writes the base indexer under its own name, and a
 * default's text is converted to the property's type on first read. Edits stay in memory until
 * Save is called.
 */
using System.Configuration;

namespace Community_Editor.Properties
{
    /// <summary>
    /// User settings, kept by the settings provider in a user.config under LocalApplicationData.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance, wrapped by Synchronized for use from several threads.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The indexer key has to equal the property name, which is the name the setting is stored
        /// under.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Basic")]
        public string Mode { get => (string)this["Mode"]; set => this["Mode"] = value; }

        [UserScopedSetting, DefaultSettingValue("None")]
        public string Store { get => (string)this["Store"]; set => this["Store"] = value; }

        /// <summary>
        /// The text "False" becomes the bool false on first read.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SaveChoice { get => (bool)this["SaveChoice"]; set => this["SaveChoice"] = value; }

        /// <summary>
        /// Starts empty; CoreClass.LocalAppEnv reads and writes it.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LocaAppData { get => (string)this["LocaAppData"]; set => this["LocaAppData"] = value; }

        /// <summary>
        /// This flag and the five Show flags after it all start true.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowCars { get => (bool)this["ShowCars"]; set => this["ShowCars"] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowHearts { get => (bool)this["ShowHearts"]; set => this["ShowHearts"] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowInfest { get => (bool)this["ShowInfest"]; set => this["ShowInfest"] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowDrops { get => (bool)this["ShowDrops"]; set => this["ShowDrops"] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowDead { get => (bool)this["ShowDead"]; set => this["ShowDead"] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowEncs { get => (bool)this["ShowEncs"]; set => this["ShowEncs"] = value; }
    }
}
