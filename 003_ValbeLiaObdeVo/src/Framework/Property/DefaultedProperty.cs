using System;

namespace ValbeLia.ObdeVo.Framework.Property
{
    /// <summary>
    /// A property that, while <see cref="UseDefault"/> is set, reads its value from a provider.
    /// Without a provider it reads its own value.
    /// </summary>
    public class DefaultedProperty<T> : Property<T>
    {
        private readonly IValueProvider provider;

        private readonly string providerPropertyName;

        private bool useDefault;

        internal DefaultedProperty(
            string name,
            T value,
            Action<string> onPropertyChanged,
            IValueProvider provider,
            string providerPropertyName,
            bool useDefault)
            : base(name, value, onPropertyChanged)
        {
            this.provider = provider;
            this.providerPropertyName = providerPropertyName;
            this.useDefault = useDefault;
        }

        public bool UseDefault
        {
            get { return this.useDefault; }
            set
            {
                if (!IsEditable || this.useDefault == value)
                {
                    return;
                }

                this.useDefault = value;
                OnChanged();
            }
        }

        public override T Value
        {
            get { return this.useDefault && this.provider != null ? this.provider.GetValue<T>(this.providerPropertyName) : base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// Writes the own value and the use-default flag.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            base.Serialize(serializer);
            serializer.Write(DefaultPropertyHelper.GetUseDefaultValuePropertyName(Name), this.useDefault);
        }
    }
}
