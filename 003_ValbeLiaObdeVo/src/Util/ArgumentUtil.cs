using System;
using ValbeLia.ObdeVo.Properties;

namespace ValbeLia.ObdeVo.Util
{
    public static class ArgumentUtil
    {
        /// <summary>
        /// Returns <paramref name="argument"/>, or throws <see cref="ArgumentNullException"/> when it is null.
        /// </summary>
        public static T VerifyMandatoryArgument<T>(T argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName, Resources.ValueMustNotBeNullMessage);
            }

            return argument;
        }
    }
}
