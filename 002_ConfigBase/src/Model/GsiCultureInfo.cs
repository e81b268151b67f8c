/*
 * Describes an instrument display language by its Windows LCID and a hidden flag, and looks up the
 * culture's native name once, at construction. The static fields are the fixed set of languages
 * the program names. Get builds a fresh instance on each call, so callers compare with Equals;
 * Equals and GetHashCode both treat the pair of Lcid and IsHidden as the identity.
 */
using System.Globalization;

namespace ConfigBase.Model
{
    /// <summary>
    /// A language the instrument can show, by LCID. A hidden language is the only one the
    /// instrument offers: all others are hidden from its users. Equal when LCID and hidden flag
    /// are equal.
    /// </summary>
    public class GsiCultureInfo
    {
        public static readonly GsiCultureInfo EnglishUs = new GsiCultureInfo(1033, false);
        public static readonly GsiCultureInfo Chinese = new GsiCultureInfo(2052, false);
        public static readonly GsiCultureInfo Czech = new GsiCultureInfo(1029, false);
        public static readonly GsiCultureInfo French = new GsiCultureInfo(1036, false);
        public static readonly GsiCultureInfo German = new GsiCultureInfo(1031, false);
        public static readonly GsiCultureInfo Hindi = new GsiCultureInfo(1081, false);
        public static readonly GsiCultureInfo Italian = new GsiCultureInfo(1040, false);
        public static readonly GsiCultureInfo Polish = new GsiCultureInfo(1045, false);
        public static readonly GsiCultureInfo Portuguese = new GsiCultureInfo(1046, false);
        public static readonly GsiCultureInfo Russian = new GsiCultureInfo(1049, false);
        public static readonly GsiCultureInfo Spanish = new GsiCultureInfo(3082, false);
        public static readonly GsiCultureInfo Turkish = new GsiCultureInfo(1055, false);
        public static readonly GsiCultureInfo Thai = new GsiCultureInfo(1054, false);
        /// <summary>
        /// The hidden entries reuse the LCIDs of Chinese, Hindi and Thai, but Equals tells them
        /// apart because IsHidden differs. Arabic exists only in hidden form. All these fields are
        /// built when the class is first used, so an LCID the system cannot resolve makes that
        /// first use fail.
        /// </summary>
        public static readonly GsiCultureInfo ArabicHidden = new GsiCultureInfo(1025, true);
        public static readonly GsiCultureInfo ChineseHidden = new GsiCultureInfo(2052, true);
        public static readonly GsiCultureInfo HindiHidden = new GsiCultureInfo(1081, true);
        public static readonly GsiCultureInfo ThaiHidden = new GsiCultureInfo(1054, true);

        /// <summary>
        /// An LCID that names no culture throws CultureNotFoundException.
        /// </summary>
        public GsiCultureInfo(int lcid, bool isHidden)
        {
            Lcid = lcid;
            IsHidden = isHidden;
            // CultureInfo.GetCultureInfo returns a cached read-only culture, and only its native
            // name is kept.
            NativeName = CultureInfo.GetCultureInfo(lcid).NativeName;
        }

        public int Lcid { get; }

        public bool IsHidden { get; }

        public string NativeName { get; }

        public static GsiCultureInfo Get(int lcid, bool isHidden)
        {
            return new GsiCultureInfo(lcid, isHidden);
        }

        public override bool Equals(object obj)
        {
            var other = obj as GsiCultureInfo;
            return other != null && other.Lcid == Lcid && other.IsHidden == IsHidden;
        }

        public override int GetHashCode()
        {
            // The bitwise complement keeps hidden and visible twins apart: 2052 visible hashes to
            // 2052, and 2052 hidden hashes to ~2052, which is -2053.
            return IsHidden ? ~Lcid : Lcid;
        }

        /// <summary>
        /// The text a list shows.
        /// </summary>
        public override string ToString()
        {
            return NativeName;
        }
    }
}
