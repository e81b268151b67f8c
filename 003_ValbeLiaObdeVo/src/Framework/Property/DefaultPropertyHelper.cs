namespace ValbeLia.ObdeVo.Framework.Property
{
    public static class DefaultPropertyHelper
    {
        /// <summary>
        /// The name under which a defaulted property's use-default flag is stored.
        /// </summary>
        public static string GetUseDefaultValuePropertyName(string propertyName)
        {
            return propertyName + "UseDefault";
        }
    }
}
