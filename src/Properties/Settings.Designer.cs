namespace WpfUtils.Properties
{
    /// <summary>
    /// The library's application settings, in the form the settings designer writes. Complexity is
    /// user-scoped, so Save keeps the user's choice from one run to the next.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Complexity
        {
            get { return ((int)(this["Complexity"])); }
            set { this["Complexity"] = value; }
        }
    }
}
