namespace ConfigBase.Model
{
    /// <summary>
    /// Names of the configuration files, on the instrument and in configuration archives.
    /// </summary>
    public static class FileNames
    {
        /// <summary>
        /// The settings document (GsiAudConfiguration); the program ships its default under this name.
        /// </summary>
        public const string DevSettings = "DevSettings.xml";
    }
}
