using System;

namespace ValbeLia.ObdeVo.Framework.Property
{
    /// <summary>
    /// A property factory that also creates <see cref="DefaultedProperty{T}"/>s.
    /// </summary>
    public class SuiteCorePropertyFactory<TOwner> : PropertyFactory<TOwner>
    {
        public SuiteCorePropertyFactory(Action<string> onPropertyChanged)
            : base(onPropertyChanged)
        {
        }

        /// <summary>
        /// Creates a property that reads its value from <paramref name="provider"/>, under
        /// <paramref name="providerPropertyName"/>, while <paramref name="useDefault"/> is set.
        /// </summary>
        public void CreateProperty<T>(
            string name,
            out DefaultedProperty<T> property,
            IValueProvider provider,
            string providerPropertyName,
            bool useDefault,
            T value)
        {
            property = Add(new DefaultedProperty<T>(name, value, OnPropertyChanged, provider, providerPropertyName, useDefault));
        }
    }
}
