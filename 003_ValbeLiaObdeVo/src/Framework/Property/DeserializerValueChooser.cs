using System;
using System.Collections.Generic;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Framework.Property
{
    /// <summary>
    /// Chooses values by reading them by name from an <see cref="IObjectSource"/>. A name that was
    /// not written gives the default value, or an empty list.
    /// </summary>
    public class DeserializerValueChooser<T> : IValueChooser<T>
    {
        protected IObjectSource objectSource;

        public DeserializerValueChooser(IObjectSource objectSource)
        {
            this.objectSource = objectSource;
        }

        public virtual Func<string, TResult> Choose<TResult>(Func<T, TResult> f)
        {
            return name =>
            {
                TResult value;
                this.objectSource.Choose(name, out value);
                return value;
            };
        }

        public virtual Func<string, List<TResult>> Choose<TResult>(Func<T, IEnumerable<TResult>> f)
        {
            return name =>
            {
                List<TResult> value;
                this.objectSource.Choose(name, out value);
                return new SequenceList<TResult>(value ?? new List<TResult>());
            };
        }

        /// <summary>
        /// Called once the object being read has all its properties.
        /// </summary>
        public virtual void OnCompletion(T value)
        {
        }

        /// <summary>
        /// Every object held by the source that is a <typeparamref name="TResult"/>.
        /// </summary>
        protected List<TResult> ChooseAll<TResult>()
        {
            return new SequenceList<TResult>(this.objectSource.ChooseAll<TResult>());
        }
    }
}
