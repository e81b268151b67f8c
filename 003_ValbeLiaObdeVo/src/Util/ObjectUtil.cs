namespace ValbeLia.ObdeVo.Util
{
    public static class ObjectUtil
    {
        /// <summary>
        /// One hash code combined from the hash codes of an object's parts.
        /// </summary>
        public static int CalculateHashCode(params int[] hashCodes)
        {
            unchecked
            {
                var hash = 17;
                foreach (var hashCode in hashCodes)
                {
                    hash = (hash * 31) + hashCode;
                }

                return hash;
            }
        }
    }
}
