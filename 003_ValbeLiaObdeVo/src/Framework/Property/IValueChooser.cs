using System;
using System.Collections.Generic;

namespace ValbeLia.ObdeVo.Framework.Property
{
    /// <summary>
    /// Chooses the starting values of an object's properties, by property name, from a source
    /// such as another object or a serialized form.
    /// </summary>
    /// <typeparam name="T">The type whose members <c>f</c> reads.</typeparam>
    public interface IValueChooser<T>
    {
        /// <summary>
        /// Gives the value of a property, by name; <paramref name="f"/> reads it from an object source.
        /// </summary>
        Func<string, TResult> Choose<TResult>(Func<T, TResult> f);

        /// <summary>
        /// Gives a new list for a list property, by name; never null.
        /// </summary>
        Func<string, List<TResult>> Choose<TResult>(Func<T, IEnumerable<TResult>> f);
    }
}
