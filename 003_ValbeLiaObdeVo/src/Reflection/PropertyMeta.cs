using System;
using System.Linq;
using System.Reflection;

using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Properties;
using ValbeLia.ObdeVo.Util;
using System.ComponentModel.DataAnnotations;

namespace ValbeLia.ObdeVo.Reflection
{
    /// <summary>
    /// Represents the metadata of a property
    /// </summary>
    public class PropertyMeta
    {
        /// <summary>
        /// Position of the property within its owning type's metadata list.
        /// </summary>
        public int Index { get; set; }

        public System.Reflection.PropertyInfo PropertyInfo { get; set; }

        /// <summary>
        /// Also used as the ToString result, so a null DisplayName makes ToString return null.
        /// </summary>
        public string DisplayName { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Skip from property tree.
        /// </summary>
        public bool IsSkip { get; set; }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Returns DisplayName unchanged, including null or empty.
            return DisplayName;
        }
    }
}
