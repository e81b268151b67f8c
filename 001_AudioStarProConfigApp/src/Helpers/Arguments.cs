/*
 * Parses command-line arguments into a case-insensitive name-to-value map that callers read
 * through the indexer. Each argument is split on a leading -, -- or / and on the first = or :, so
 * a name either carries its value inline or waits for the next bare argument; a name with no value
 * becomes "true".
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace AudioStarProConfigApp.Helpers
{
    public class Arguments
    {
        // Variables
        private readonly StringDictionary parameters;

        // Constructor
        public Arguments(string[] args)
        {
            parameters = new StringDictionary();
            // With a limit of 3 parts, "-name=value" gives ["", "name", "value"], "/name" gives
            // ["", "name"] and a bare word gives ["word"], so the part count picks the case below.
            Regex spliter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            // Strips one optional quote from each end, so 'abc' becomes abc.
            Regex remover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Name still waiting for a value from the next argument.
            string parameter = null;

            foreach (string argument in args)
            {
                // Look for new parameters (-,/ or --)
                string[] parts = spliter.Split(argument, 3);
                switch (parts.Length)
                {
                    // Found a value (for the last parameter found (space separator))
                    case 1:
                        if (parameter != null)
                        {
                            // The first value given for a name wins; later duplicates are ignored.
                            if (!parameters.ContainsKey(parameter))
                            {
                                parts[0] = remover.Replace(parts[0], "$1");
                                parameters.Add(parameter, parts[0]);
                            }
                            parameter = null;
                        }
                        break;
                    // A new name arrives, so any pending name had no value and is stored as a
                    // flag.
                    case 2:
                        if (parameter != null)
                        {
                            if (!parameters.ContainsKey(parameter))
                                parameters.Add(parameter, "true");
                        }
                        parameter = parts[1];

                        break;
                    case 3:
                        if (parameter != null)
                        {
                            if (!parameters.ContainsKey(parameter))
                                parameters.Add(parameter, "true");
                        }

                        // Trace: ["-a", "x", "/b", "--c=\"y\""] yields a=x, b=true, c=y.
                        parameter = parts[1];

                        // Remove possible enclosing characters (",')
                        if (!parameters.ContainsKey(parameter))
                        {
                            parts[2] = remover.Replace(parts[2], "$1");
                            parameters.Add(parameter, parts[2]);
                        }

                        parameter = null;
                        break;
                }
            }

            // Single parameters in last parameter found
            if (parameter != null && !parameters.ContainsKey(parameter))
                parameters.Add(parameter, "true");
        }

        /// <summary>
        /// Returns null for a name that was never given.
        /// </summary>
        public string this[string param] => parameters[param];
    }
}
