using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Framework.Property
{
    /// <summary>
    /// Creates the properties of an owner and handles them together: change state, editability,
    /// equality and serialization, in the order they were created.
    /// </summary>
    /// <typeparam name="TOwner">The type owning the properties.</typeparam>
    public class PropertyFactory<TOwner> : IDisposable
    {
        private readonly List<IProperty> properties = new List<IProperty>();

        /// <param name="onPropertyChanged">Called with the property name whenever a property changes.</param>
        public PropertyFactory(Action<string> onPropertyChanged)
        {
            OnPropertyChanged = onPropertyChanged;
        }

        internal Action<string> OnPropertyChanged { get; }

        /// <summary>
        /// Creates a property whose value <paramref name="chooser"/> gives for its name.
        /// </summary>
        public void CreateProperty<T>(string name, out Property<T> property, Func<string, T> chooser)
        {
            CreateProperty(name, out property, chooser(name));
        }

        public void CreateProperty<T>(string name, out Property<T> property, T value)
        {
            property = Add(new Property<T>(name, value, OnPropertyChanged));
        }

        public bool IsChanged()
        {
            return this.properties.Any(p => p.IsChanged());
        }

        public bool IsChanged(string propertyName)
        {
            return this.properties.Any(p => p.Name == propertyName && p.IsChanged());
        }

        public void ResetIsChanged()
        {
            this.properties.ForEach(p => p.ResetIsChanged());
        }

        public void SetAllPropertiesIsEditable(bool isEditable)
        {
            this.properties.ForEach(p => p.IsEditable = isEditable);
        }

        public void Serialize(ISerializer serializer)
        {
            this.properties.ForEach(p => p.Serialize(serializer));
        }

        /// <summary>
        /// Lets go of the properties; the factory no longer tracks them.
        /// </summary>
        public void Dispose()
        {
            this.properties.Clear();
        }

        /// <summary>
        /// Equal when both hold properties of the same names with equal values, in the same order.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as PropertyFactory<TOwner>;
            return other != null
                && this.properties.Count == other.properties.Count
                && this.properties.Zip(other.properties, (x, y) => x.Name == y.Name && Equals(x.Value, y.Value)).All(x => x);
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(this.properties.Select(p => p.Value?.GetHashCode() ?? 0).ToArray());
        }

        public override string ToString()
        {
            return StringUtil.CommaSeparate(this.properties.Select(p => p.Name + "=" + p.Value).ToArray());
        }

        internal TProperty Add<TProperty>(TProperty property) where TProperty : IProperty
        {
            this.properties.Add(property);
            return property;
        }
    }
}
