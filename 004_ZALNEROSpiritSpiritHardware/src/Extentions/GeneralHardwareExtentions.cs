/*
 * Runs a query against an optional hardware interface and returns default(TV) when the interface
 * is missing or the query throws. For example, asking for a bool gives false in both cases.
 */
using System;
using ZALNERO.Common.GeneralHardware;

namespace ZALNERO.Spirit.SpiritHardware.Extentions
{
    public static class GeneralHardwareExtentions
    {
        public static TV SafeCheck<T,TV>(this IGeneralHardware hardware, Func<T, TV> evaluateFunc) where T : class
        {
            T instance = hardware.GetInterface<T>();
            if (instance == null) return default (TV);
            try
            {
                
                return evaluateFunc(instance);
            }
            catch (Exception)
            {
                // Every exception type is caught, so a failed query cannot be told apart from a
                // query that really returned the default.
                return default(TV);
            }
        }
    }
}
