using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Properties;

namespace ValbeLia.ObdeVo.Util
{
    public static class SerializableUtil
    {
        private const string VersionPropertyName = "Version";

        /// <summary>
        /// The message for data written by a newer version than this one reads.
        /// </summary>
        public static string NewerDataPhrase
        {
            get { return Resources.NewerDataPhrase; }
        }

        /// <summary>
        /// The version written with the object, or null when none was written.
        /// </summary>
        public static string ReadVersion(IObjectSource objectSource)
        {
            string version;
            objectSource.Choose(VersionPropertyName, out version);
            return version;
        }

        public static void WriteVersion(ISerializer serializer, string version)
        {
            serializer.Write(VersionPropertyName, version);
        }
    }
}
