// Stands in for the ZALNERO.Common.CommonTools libraries: feature toggles and the collection,
// construction, exception, MVVM and date helpers that 004 and 001 use.
namespace ZALNERO.Common.CommonTools
{
    using System.Configuration;

    public static class FeatureToggle
    {
        /// <summary>
        /// True when the application's appSettings hold "true" under the feature's name.
        /// </summary>
        public static bool FeatureEnabled(string name)
        {
            bool enabled;
            return bool.TryParse(ConfigurationManager.AppSettings[name], out enabled) && enabled;
        }
    }
}

namespace ZALNERO.Common.CommonTools.CollectionTools
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public static class EnumerableTools
    {
        public static IEnumerable<T> Concat<T>(params IEnumerable<T>[] sequences)
        {
            return sequences.SelectMany(sequence => sequence);
        }

        public static IOrderedEnumerable<T> Order<T>(this IEnumerable<T> source)
        {
            return source.OrderBy(item => item);
        }

        /// <summary>
        /// Reads the bytes as little-endian 32-bit floats; trailing bytes that make no float are left out.
        /// </summary>
        public static IEnumerable<float> ReadAsFloat32(this byte[] bytes)
        {
            for (var i = 0; i + sizeof(float) <= bytes.Length; i += sizeof(float))
            {
                yield return BitConverter.ToSingle(bytes, i);
            }
        }

        public static IEnumerable<TOut> Convert<TOut>(this IEnumerable source)
        {
            return source.Cast<object>().Select(item => (TOut)System.Convert.ChangeType(item, typeof(TOut), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// True when any item equals value.
        /// </summary>
        public static bool AnyHasValue<T>(this IEnumerable<T> source, T value)
        {
            return source.Any(item => Equals(item, value));
        }

        /// <summary>
        /// Adds each item to the collection in order.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}

namespace ZALNERO.Common.CommonTools.ConstructionTools
{
    using System;

    /// <summary>
    /// Makes one instance on first request and hands it out until Reset.
    /// </summary>
    public class SingleInstanceManager<T>
    {
        private readonly Func<T> create;
        private readonly object instanceLock = new object();
        private bool created;
        private T instance;

        public SingleInstanceManager(Func<T> create)
        {
            this.create = create;
        }

        public T GetInstance()
        {
            lock (this.instanceLock)
            {
                if (!this.created)
                {
                    this.instance = this.create();
                    this.created = true;
                }

                return this.instance;
            }
        }

        public void Reset()
        {
            lock (this.instanceLock)
            {
                this.instance = default(T);
                this.created = false;
            }
        }
    }
}

namespace ZALNERO.Common.CommonTools.ExceptionTools
{
    using System;

    public static class ExceptionHelper
    {
        /// <summary>
        /// Runs body; a TException gives onException's result instead. finallyAction, when given, runs last.
        /// </summary>
        public static TResult TryCatchFinally<TResult, TException>(Func<TResult> body, Func<TResult> onException, Action finallyAction)
            where TException : Exception
        {
            try
            {
                return body();
            }
            catch (TException)
            {
                return onException();
            }
            finally
            {
                finallyAction?.Invoke();
            }
        }
    }
}

namespace ZALNERO.Common.CommonTools.MvvmTools
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    public static class NotifyPropertyChangedExtensions
    {
        /// <summary>
        /// Calls action whenever the property changes to value, and at once when runNow is true and
        /// the property already has that value.
        /// </summary>
        public static void Subscribe(this INotifyPropertyChanged source, Expression<Func<bool>> property, bool value, Action action, bool runNow)
        {
            var name = ((MemberExpression)property.Body).Member.Name;
            var read = property.Compile();

            source.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == name && read() == value)
                    {
                        action();
                    }
                };

            if (runNow && read() == value)
            {
                action();
            }
        }
    }
}

namespace ZALNERO.Common.CommonTools.DateTimeTools
{
    using System;
    using System.Globalization;

    public static class DateTimeExtensions
    {
        /// <summary>
        /// ISO 8601 basic format, e.g. 20240131T153000, which has no characters a file name refuses.
        /// </summary>
        public static string ToIso8601String(this DateTime dateTime)
        {
            return dateTime.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
        }
    }
}
