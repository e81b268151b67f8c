using System.Collections.Generic;

namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// The serialized state of one object, read back by name.
    /// </summary>
    public interface IObjectSource
    {
        /// <summary>
        /// Reads the value written under <paramref name="name"/>.
        /// </summary>
        /// <returns>false, with the default value, when nothing was written under that name.</returns>
        bool Choose<T>(string name, out T value);

        /// <summary>
        /// Reads every object held directly by this source that is a <typeparamref name="T"/>.
        /// </summary>
        List<T> ChooseAll<T>();
    }
}
