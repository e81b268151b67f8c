using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Framework.Property
{
    /// <summary>
    /// Chooses values by reading them from an object; the property name is not used.
    /// </summary>
    public class DelegateValueChooser<T> : IValueChooser<T>
    {
        private readonly T source;

        public DelegateValueChooser(T source)
        {
            this.source = source;
        }

        public Func<string, TResult> Choose<TResult>(Func<T, TResult> f)
        {
            return _ => f(this.source);
        }

        /// <summary>
        /// Gives a copy of the source's list, so edits of the new object leave the source alone.
        /// </summary>
        public Func<string, List<TResult>> Choose<TResult>(Func<T, IEnumerable<TResult>> f)
        {
            return _ => new SequenceList<TResult>(f(this.source) ?? Enumerable.Empty<TResult>());
        }
    }
}
