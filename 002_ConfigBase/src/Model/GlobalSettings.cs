namespace ConfigBase.Model
{
    /// <summary>
    /// Settings that depend on the instrument family the program configures.
    /// </summary>
    public class GlobalSettings
    {
        private readonly bool isAsp;

        /// <param name="isAsp">True for the AudioStar Pro, false for the Pello.</param>
        public GlobalSettings(bool isAsp)
        {
            this.isAsp = isAsp;
        }

        /// <summary>
        /// Extension, without the dot, of the configuration archives.
        /// </summary>
        public string ConfigFileExtension
        {
            get { return isAsp ? "aspcfg" : "pellocfg"; }
        }
    }
}
