// Stands in for the Ixtador.Wpf library: the key-to-value converter base that the program's
// converters fill with their ItemType lists, and the library's Warning caption.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace Ixtador.Wpf
{
    /// <summary>
    /// Converts a key to the value of its entry in Items, and a value back to its key.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class MappedConversion<K, V> : IValueConverter
    {
        public abstract class ItemType<TKey, TValue>
        {
            public abstract TKey Key { get; set; }

            public abstract TValue Value { get; set; }
        }

        public IList Items { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = Entries().FirstOrDefault(i => Equals(i.Key, value));
            return item == null ? value : (object)item.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = Entries().FirstOrDefault(i => Equals(i.Value, value));
            return item == null ? value : (object)item.Key;
        }

        private System.Collections.Generic.IEnumerable<ItemType<K, V>> Entries()
        {
            return Items == null ? Enumerable.Empty<ItemType<K, V>>() : Items.OfType<ItemType<K, V>>();
        }
    }
}

namespace Ixtador.Wpf.Properties
{
    public static class Resources
    {
        public static string Warning => "Warning";
    }
}
