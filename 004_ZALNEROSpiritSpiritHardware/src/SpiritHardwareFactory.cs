/*
 * Creates SpiritHardware instances, either from a raw product id or from a HardwareId through a
 * fixed table. It also lists every known product id by reading the public constants of ProductId
 * through reflection.
 */
namespace ZALNERO.Spirit.SpiritHardware
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using ZALNERO.Common.CommonTools.CollectionTools;
    using ZALNERO.Common.GeneralHardware;
    using ZALNERO.Common.StandardCommunication;

    public class SpiritHardwareFactory
    {
        /// <summary>
        /// Only these six HardwareId values can be passed to the HardwareId overload of
        /// CreateHardware.
        /// </summary>
        private static readonly Dictionary<HardwareId, int> pidMap = new Dictionary<HardwareId, int>
                                                                     {
                                                                         {HardwareId.Fit100, ProductId.AD629},
                                                                         {HardwareId.Affinity, ProductId.AC40},
                                                                         {HardwareId.Astra3, ProductId.AT235},
                                                                         {HardwareId.Aurical, ProductId.AA222},
                                                                         {HardwareId.MontBlanc, ProductId.MontBlanc},
                                                                         {HardwareId.MonteBianco, ProductId.MonteBianco}
                                                                     };

        /// <summary>
        /// Reads every public static field of ProductId as an int and removes duplicates, so the
        /// shared 0x7 appears once. The result is then passed through the Order extension.
        /// </summary>
        public static IEnumerable<int> AllHardware => typeof (ProductId).GetFields(BindingFlags.Static | BindingFlags.Public)
                                                                          .Select(info => (int) info.GetValue(typeof (ProductId)))
                                                                          .Distinct()
                                                                          .Order();

        /// <summary>
        /// The communication argument, when given, replaces the default USB channel.
        /// </summary>
        public static IGeneralHardware CreateHardware(int pid, IEnumerable<Type> additionalTypes = null, IStandardCommunication communication = null) =>
            new SpiritHardware(pid, additionalTypes, communication);

        /// <summary>
        /// An id missing from pidMap throws KeyNotFoundException from the dictionary indexer. This
        /// overload always uses the default USB channel.
        /// </summary>
        public static IGeneralHardware CreateHardware(HardwareId hardwareId, IEnumerable<Type> additionalTypes = null) => new SpiritHardware(pidMap[hardwareId], additionalTypes);
    }
}
