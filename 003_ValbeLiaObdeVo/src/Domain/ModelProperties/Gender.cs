/*
 * Fixes the three genders a patient may have, each with a stored moniker and a localized text from
 * the resources; the private constructor allows no other values, and Unknown is the default.
 */
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Properties;

namespace ValbeLia.ObdeVo.Domain.ModelProperties
{
    /// <summary>
    /// The gender of a patient.
    /// </summary>
    public sealed class Gender : Enumeration<Gender>
    {
        public static readonly Gender Male;

        public static readonly Gender Female;

        public static readonly Gender Unknown;


        static Gender()
        {
            // Created in this order, so Values lists Male, Female, then Unknown.
            Male = new Gender("Male", Resources.MalePhrase);
            Female = new Gender("Female", Resources.FemalePhrase);
            Unknown = new Gender("Unknown", Resources.UnknownPhrase);

            DefaultValue = Unknown;
        }

        private Gender(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
