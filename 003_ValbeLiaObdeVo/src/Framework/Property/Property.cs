using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.ObdeVo.Framework.Property
{
    /// <summary>
    /// A named value of an object, which knows whether it changed and tells its owner when it does.
    /// </summary>
    public class Property<T> : IProperty
    {
        private readonly Action<string> onPropertyChanged;

        private T value;

        private bool isChanged;

        internal Property(string name, T value, Action<string> onPropertyChanged)
        {
            Name = name;
            this.value = value;
            this.onPropertyChanged = onPropertyChanged;
            IsEditable = true;
        }

        public string Name { get; }

        /// <summary>
        /// Gets or sets the value. A set is ignored while the property is not editable; a set to a
        /// different value marks the property changed and tells the owner.
        /// </summary>
        public virtual T Value
        {
            get { return this.value; }
            set
            {
                if (!IsEditable || EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }

                this.value = value;
                OnChanged();
            }
        }

        object IProperty.Value
        {
            get { return this.value; }
        }

        public bool IsEditable { get; set; }

        /// <summary>
        /// Whether the value was set, or the value itself or an element of it reports a change.
        /// </summary>
        public bool IsChanged()
        {
            return this.isChanged || Inner().Any(x => x.IsChanged());
        }

        public void ResetIsChanged()
        {
            this.isChanged = false;
            foreach (var changed in Inner())
            {
                changed.ResetIsChanged();
            }
        }

        /// <summary>
        /// Writes the stored value under the property name.
        /// </summary>
        public virtual void Serialize(ISerializer serializer)
        {
            serializer.Write(Name, this.value);
        }

        protected void OnChanged()
        {
            this.isChanged = true;
            this.onPropertyChanged?.Invoke(Name);
        }

        private IEnumerable<IChanged> Inner()
        {
            if (this.value is IChanged)
            {
                return new[] { (IChanged)this.value };
            }

            var list = this.value as IEnumerable;
            return list == null || this.value is string ? Enumerable.Empty<IChanged>() : list.OfType<IChanged>();
        }
    }
}
