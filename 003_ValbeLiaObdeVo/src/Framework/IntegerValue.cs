/*
 * Holds one int behind a Property object built by a PropertyFactory, which is given
 * OnPropertyChangedEvent as its callback. The property is registered under the name in
 * ValuePropertyName, and the Value accessor reads and writes through that property object instead
 * of a plain field.
 */
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Framework
{
    public class IntegerValue : NotifyPropertyChanged
    {
        /// <summary>
        /// Property name taken from the Value lambda; the constructor registers the property under
        /// this name.
        /// </summary>
        public static string ValuePropertyName
            = TypeUtil.GetPropertyName<IntegerValue>(x => x.Value);

        private readonly Property<int> valueProperty;

        public IntegerValue() : this(0) { }

        public IntegerValue(int value)
        {
            var propertyFactory
                = new PropertyFactory<IntegerValue>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(ValuePropertyName, out valueProperty, value);
        }

        /// <summary>
        /// A null source gives 0, the same as the parameterless constructor.
        /// </summary>
        public IntegerValue(IntegerValue other)
            : this(other == null ? 0 : other.Value)
        {
        }

        private void CtorHelper(IValueChooser<IntegerValue> initalValueChooser)
        {
        }

        public int Value
        {
            get
            {
                return valueProperty.Value;
            }
            set
            {
                valueProperty.Value = value;
            }
        }

        private class Initializer : IIntegerValue
        {
            public int Value { get; set; }
        }
    }
}
