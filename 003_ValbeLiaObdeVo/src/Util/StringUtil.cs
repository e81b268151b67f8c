namespace ValbeLia.ObdeVo.Util
{
    public static class StringUtil
    {
        /// <summary>
        /// The values' texts joined by ", ".
        /// </summary>
        public static string CommaSeparate(params object[] values)
        {
            return string.Join(", ", values);
        }
    }
}
