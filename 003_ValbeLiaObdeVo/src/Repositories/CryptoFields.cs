/*
 * Constant IV text, key size in bits, pass phrase and salt shared by the repository crypto
 * classes.
 */
namespace ValbeLia.ObdeVo.Repositories
{
    class CryptoFields
    {
        internal const string InitVector = "IV_PLACEHOLDER16";
        internal const int BitsInKey = 256;
        internal const string PassPhrase = "<PASS_PHRASE>";
        internal const string SaltValue = "<SALT_VALUE>";
    }
}
