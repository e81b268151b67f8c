/*
 * Reads the TestType attribute of a session element and hands the element to the matching
 * Measurement decrypt method, returning that method's result. Tympanometry and the three Etf types
 * go to DecryptMeasuremnt with differing boolean arguments. The reflex types all go to
 * DecryptReflexMeasuremnt with 1000.0 and 1. Any type without a branch comes back as the input
 * element itself. The nested TestType enum supplies the values compared here.
 */
using ZALNERO.Common.XmlTools;
using System;
using System.Xml;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.License;
using ZALNERO.Common.License.Enumerators;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    public static class ImpSessionConverter
    {
        public static XmlElement Convert(XmlElement input)
        {

            // Undefined is passed as the third argument; Undefined, SweptProbeTone, Pause and
            // every wideband type have no branch below.
            TestType type = XmlHelper.GetAttribute<TestType>(input, "TestType", TestType.Undefined);
            // A fresh Measurement is created on each call.
            Measurement decripter = new Measurement();
            // Tympanometry and Etf1 share the arguments true and false, Etf2 passes false and
            // false, and Etf3 passes true and true.
            if (type == TestType.Tympanometry)
                return decripter.DecryptMeasuremnt(type, input, true, 1d, 1d, 1d, false);
            else if (type == TestType.ReflexGrowth || type == TestType.ReflexFixedIntensity)
                return decripter.DecryptReflexMeasuremnt(type, input, 1000.0d, 1d);
            else if (type == TestType.ReflexDecay)
                return decripter.DecryptReflexMeasuremnt(type, input, 1000.0d, 1d);
            else if (type == TestType.ReflexLatency)
                return decripter.DecryptReflexMeasuremnt(type, input, 1000.0d, 1d);
            else if (type == TestType.Etf1)
                return decripter.DecryptMeasuremnt(type, input, true, 1d, 1d, 1d, false);
            else if (type == TestType.Etf2)
                return decripter.DecryptMeasuremnt(type, input, false, 1d, 1d, 1d, false);
            else if (type == TestType.Etf3)
                return decripter.DecryptMeasuremnt(type, input, true, 1d, 1d, 1d, true);

        // Unhandled types return the same element instance that was passed in.
        return input;
                    
        }



        /// <summary>
        /// ReflexGrowth is pinned to 3, so 2 is unused and later members count on from there:
        /// ReflexDecay 4, ReflexLatency 5, Etf1 6, Etf2 7, Etf3 8, SweptProbeTone 9, Pause 10, then
        /// WideBandTympanometry 11 through WideBandResearchMode 15.
        /// </summary>
        public enum TestType
        {
            /// <summary>
            /// The undefined.
            /// </summary>
            Undefined = -1,
            /// <summary>
            /// The tympanometry.
            /// </summary>
            Tympanometry,
            /// <summary>
            /// The reflex fixed intensity.
            /// </summary>
            ReflexFixedIntensity,
            /// <summary>
            /// The reflex growth.
            /// </summary>
            ReflexGrowth = 3,
            /// <summary>
            /// The reflex decay.
            /// </summary>
            ReflexDecay,
            /// <summary>
            /// The reflex latency.
            /// </summary>
            ReflexLatency,
            /// <summary>
            /// The etf1.
            /// </summary>
            Etf1,
            /// <summary>
            /// The etf2.
            /// </summary>
            Etf2,
            /// <summary>
            /// The etf3.
            /// </summary>
            Etf3,

            /// <summary>
            /// The swept probe tone
            /// </summary>
            SweptProbeTone,

            /// <summary>
            /// The pause
            /// </summary>
            Pause,
                        
            /// <summary>
            /// None of the wideband members has a branch in Convert, so such sessions pass through
            /// unchanged.
            /// </summary>
            WideBandTympanometry,
            WideBandAbsorbance,
            WideBandReflex,
            WideBandPredictors,
            WideBandResearchMode
        }
    }
}
