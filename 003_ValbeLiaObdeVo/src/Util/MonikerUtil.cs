using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Util
{
    /// <summary>
    /// Gives the monikers under which enumeration values are stored.
    /// </summary>
    public static class MonikerUtil
    {
        /// <summary>
        /// The moniker of <paramref name="value"/>, or null when there is no value.
        /// </summary>
        public static string ToMoniker<T>(T value)
            where T : Enumeration<T>
        {
            return value?.Moniker;
        }
    }
}
