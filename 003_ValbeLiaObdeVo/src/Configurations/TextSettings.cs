using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Configurations
{
    /// <summary>
    /// Defines the text attributes associated with the printed report.
    /// </summary>
    public class TextSettings : NotifyPropertyChanged, ICustomSerializable, ISerializable, IChanged, IValueProvider
    {
        #region Constants

        /// <summary>
        /// The root node moniker identifier.
        /// </summary>
        public const string Moniker = "TextSettings";

        /// <summary>
        /// The version number
        /// </summary>
        public const string VersionValue = "1.0";

        #endregion

        #region Member Variables

        /// <summary>
        /// The property factory
        /// </summary>
        private SuiteCorePropertyFactory<TextSettings> propertyFactory;

        #endregion

        #region Property Variables

        /// <summary>
        /// The font family used to display the text (wrapped with <see cref="DefaultedProperty{Type}"/> for defaults).
        /// </summary>
        private DefaultedProperty<string> fontFamilyProperty;

        /// <summary>
        /// The size of the font used to display the text (wrapped with <see cref="DefaultedProperty{Type}"/> for defaults).
        /// </summary>
        private DefaultedProperty<double> fontSizeProperty;

        /// <summary>
        /// The horizontal alignment applied to the text (wrapped with <see cref="DefaultedProperty{Type}"/> for defaults).
        /// </summary>
        private DefaultedProperty<HorizontalAlignment> horizontalAlignmentProperty;

        /// <summary>
        /// The bold toggle (set to true for bold) (wrapped with <see cref="DefaultedProperty{Type}"/> for defaults).
        /// </summary>
        private DefaultedProperty<bool> boldProperty;

        /// <summary>
        /// The italic toggle (set to true for italic) (wrapped with <see cref="DefaultedProperty{Type}"/> for defaults).
        /// </summary>
        private DefaultedProperty<bool> italicProperty;

        /// <summary>
        /// The underline toggle (set to true for underline) (wrapped with <see cref="DefaultedProperty{Type}"/> for defaults).
        /// </summary>
        private DefaultedProperty<bool> underlinedProperty;

        #endregion

        #region Initializer Definition

        /// <summary>
        /// Defines an initializer object used on construction of the scope.
        /// </summary>
        public class Initializer : ITextSettings, IDisposable
        {
            #region Property Definition

            /// <summary>
            /// Gets or sets the font family to be applied to the text.
            /// </summary>
            /// <value>The font family to be applied to the text.</value>
            public string FontFamily { get; set; }

            /// <summary>
            /// Gets or sets the font size to be applied to the text.
            /// </summary>
            /// <value>The font size to be applied to the text.</value>
            public double FontSize { get; set; }

            /// <summary>
            /// Gets or sets the horizontal alignment to be applied to the text.
            /// </summary>
            /// <value>The horizontal alignment to be applied to the text.</value>
            public HorizontalAlignment HorizontalAlignment { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the text is to be dispayed in bold.
            /// </summary>
            /// <value>>if set to <c>true</c> the text is to be displayed in bold; otherwise <c>false</c>.</value>
            public bool Bold { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the text is to be dispayed in italic.
            /// </summary>
            /// <value>>if set to <c>true</c> the text is to be displayed in italic; otherwise <c>false</c>.</value>
            public bool Italic { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the text is to be underlined.
            /// </summary>
            /// <value>>if set to <c>true</c> the text is to be underlined; otherwise <c>false</c>.</value>
            public bool Underlined { get; set; }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Performs application-defined tasks associated with freeing, releasing, or
            /// resetting unmanaged resources.
            /// </summary>
            public void Dispose()
            {
            }

            #endregion
        }

        #endregion

        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="TextSettings"/> class.
        /// </summary>
        /// <param name="initializer">The TextSettings object to be used to initialize this scope.</param>
        public TextSettings(Initializer initializer)
        {
            // The initializer supplies every starting value through a delegate chooser; no value
            // provider or defaults source is attached, so each property has nothing to fall back
            // on beyond what the factory does with a null provider.
            CtorHelper(new DelegateValueChooser<ITextSettings>(initializer), null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextSettings"/> class.
        /// </summary>
        /// <param name="other">The other <see cref="TextSettings" />.</param>
        public TextSettings(TextSettings other)
        {
            // Values are copied through an initializer so the new instance gets its own property
            // objects built by this class's factory, wired to this instance's change notification.
            Initializer initializer = new Initializer
            {
                FontFamily = other.FontFamily,
                FontSize = other.FontSize,
                HorizontalAlignment = other.HorizontalAlignment,
                Bold = other.Bold,
                Italic = other.Italic,
                Underlined = other.Underlined
            };

            CtorHelper(new DelegateValueChooser<ITextSettings>(initializer), null);
            // The properties stay this instance's own; only the other's use-default flags are taken.
            FontFamilyProperty.UseDefault = other.FontFamilyProperty.UseDefault;
            FontSizeProperty.UseDefault = other.FontSizeProperty.UseDefault;
            HorizontalAlignmentProperty.UseDefault = other.HorizontalAlignmentProperty.UseDefault;
            BoldProperty.UseDefault = other.BoldProperty.UseDefault;
            ItalicProperty.UseDefault = other.ItalicProperty.UseDefault;
            UnderlinedProperty.UseDefault = other.UnderlinedProperty.UseDefault;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextSettings"/> class.
        /// </summary>
        /// <param name="other">The other <see cref="TextSettings" />.</param>
        /// <param name="valueProvider">The value provider.</param>
        public TextSettings(TextSettings other, IValueProvider valueProvider)
        {
            Initializer initializer = new Initializer
            {
                FontFamily = other.FontFamily,
                FontSize = other.FontSize,
                HorizontalAlignment = other.HorizontalAlignment,
                Bold = other.Bold,
                Italic = other.Italic,
                Underlined = other.Underlined
            };

            // The provider is passed under the ValueProvider key and used as each property's
            // default source.
            CtorHelper(new DelegateValueChooser<ITextSettings>(initializer), new Dictionary<string, object>
            {
                { ValueProvider, valueProvider }
            });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextSettings"/> class.
        /// </summary>
        /// <param name="objectSource">The <see cref="IObjectSource"/> object containing the serialized object.</param>
        public TextSettings(IObjectSource objectSource)
        {
            // A null object source is rejected before the chooser is built, so the deserializing
            // chooser never sees null.
            CtorHelper(
                CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))), null);
        }
                
        /// <summary>
        /// Initializes a new instance of the <see cref="TextSettings"/> class.
        /// </summary>
        /// <param name="objectSource">The <see cref="IObjectSource"/> object containing the serialized object.</param>
        /// <param name="initializer">The initializer.</param>
        public TextSettings(IObjectSource objectSource, Dictionary<string, object> initializer)
        {
            // The dictionary may carry an entry under the Moniker key, the ValueProvider key, or
            // neither; both keys are optional and a null dictionary is accepted.
            CtorHelper(
                CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))),
                initializer);
        }

        /// <summary>
        /// Helper method for all constructors used to initialize the object
        /// </summary>
        /// <param name="initialValueChooser">Provides access to the value provided by settings source.</param>
        /// <param name="initializer">The initializer.</param>
        private void CtorHelper(
            IValueChooser<ITextSettings> initialValueChooser, 
            Dictionary<string, object> initializer)
        {
            // A null dictionary or a missing Moniker key both give null; a present key is cast to
            // TextSettings and throws if it holds another type.
            TextSettings otherSettings = initializer == null ? 
                null : 
                !initializer.ContainsKey(TextSettings.Moniker) ? null : (TextSettings)initializer[TextSettings.Moniker];

            // When both entries are present, the ValueProvider entry wins, because each property
            // below is given valueProvider ?? otherSettings.
            IValueProvider valueProvider = initializer == null ? 
                null : 
                !initializer.ContainsKey(ValueProvider) ? null : (IValueProvider)initializer[ValueProvider];
            
            // The factory must exist before any property is created, and it routes property-change
            // events to this instance's notification method.
            this.propertyFactory = new SuiteCorePropertyFactory<TextSettings>(this.OnPropertyChangedEvent);
            // Each property gets the same four pieces: its name, the source used for its default
            // value, a use-default flag and its starting value. The use-default flag is read from
            // the chooser under a derived name from DefaultPropertyHelper; for an initializer the
            // lambda returns true, so non-serialized construction starts every property in
            // use-default mode. For FontFamily, the flag is looked up under
            // GetUseDefaultValuePropertyName("FontFamily") and the value under "FontFamily".
            this.propertyFactory.CreateProperty(TextSettings.FontFamilyPropertyName, out this.fontFamilyProperty, valueProvider ?? otherSettings, TextSettings.FontFamilyPropertyName, initialValueChooser.Choose(_ => true)(DefaultPropertyHelper.GetUseDefaultValuePropertyName(TextSettings.FontFamilyPropertyName)), initialValueChooser.Choose(x => x.FontFamily)(TextSettings.FontFamilyPropertyName));
            // Same pattern as FontFamily, keyed by FontSizePropertyName.
            this.propertyFactory.CreateProperty(TextSettings.FontSizePropertyName, out this.fontSizeProperty, valueProvider ?? otherSettings, TextSettings.FontSizePropertyName, initialValueChooser.Choose(_ => true)(DefaultPropertyHelper.GetUseDefaultValuePropertyName(TextSettings.FontSizePropertyName)), initialValueChooser.Choose(x => x.FontSize)(TextSettings.FontSizePropertyName));
            this.propertyFactory.CreateProperty(TextSettings.HorizontalAlignmentPropertyName, out this.horizontalAlignmentProperty, valueProvider ?? otherSettings, TextSettings.HorizontalAlignmentPropertyName, initialValueChooser.Choose(_ => true)(DefaultPropertyHelper.GetUseDefaultValuePropertyName(TextSettings.HorizontalAlignmentPropertyName)), initialValueChooser.Choose(x => x.HorizontalAlignment)(TextSettings.HorizontalAlignmentPropertyName));
            this.propertyFactory.CreateProperty(TextSettings.BoldPropertyName, out this.boldProperty, valueProvider ?? otherSettings, TextSettings.BoldPropertyName, initialValueChooser.Choose(_ => true)(DefaultPropertyHelper.GetUseDefaultValuePropertyName(TextSettings.BoldPropertyName)), initialValueChooser.Choose(x => x.Bold)(TextSettings.BoldPropertyName));
            this.propertyFactory.CreateProperty(TextSettings.ItalicPropertyName, out this.italicProperty, valueProvider ?? otherSettings, TextSettings.ItalicPropertyName, initialValueChooser.Choose(_ => true)(DefaultPropertyHelper.GetUseDefaultValuePropertyName(TextSettings.ItalicPropertyName)), initialValueChooser.Choose(x => x.Italic)(TextSettings.ItalicPropertyName));
            // The six CreateProperty calls must stay in step with Serialize, IsChanged,
            // ResetIsChanged, UseDefaults and GetValue; a property added here and missed there is
            // neither saved nor tracked.
            this.propertyFactory.CreateProperty(TextSettings.UnderlinedPropertyName, out this.underlinedProperty, valueProvider ?? otherSettings, TextSettings.UnderlinedPropertyName, initialValueChooser.Choose(_ => true)(DefaultPropertyHelper.GetUseDefaultValuePropertyName(TextSettings.UnderlinedPropertyName)), initialValueChooser.Choose(x => x.Underlined)(TextSettings.UnderlinedPropertyName));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the underlying property representing the font family of the text
        /// belonging to this settings.
        /// </summary>
        /// <value>The property referencing the font family used to render the text.</value>
        public DefaultedProperty<string> FontFamilyProperty
        {
            get { return this.fontFamilyProperty; }
            private set { this.fontFamilyProperty = value; }
        }

        /// <summary>
        /// Gets or sets the font family of the text belonging to this settings.
        /// </summary>
        /// <value>The font family used to render the text.</value>
        public string FontFamily
        {
            // The getter returns whatever the DefaultedProperty resolves, which may be the
            // default-source value rather than the stored one when UseDefault is set.
            get { return this.fontFamilyProperty.Value; }
            set { this.fontFamilyProperty.Value = value; }
        }

        /// <summary>
        /// Gets the underlying property representing the font size of the text
        /// belonging to this settings.
        /// </summary>
        /// <value>The property referencing the font size used to render the text.</value>
        public DefaultedProperty<double> FontSizeProperty
        {
            get { return this.fontSizeProperty; }
            private set { this.fontSizeProperty = value; }
        }

        /// <summary>
        /// Gets or sets the font size of the text belonging to this settings.
        /// </summary>
        /// <value>The font size used to render the text.</value>
        public double FontSize
        {
            get { return this.fontSizeProperty.Value; }
            set { this.fontSizeProperty.Value = value; }
        }

        /// <summary>
        /// Gets the underlying property representing the horizontal alignment of the text
        /// belonging to this settings.
        /// </summary>
        /// <value>The property referencing the horizontal alignment used to render the text.</value>
        public DefaultedProperty<HorizontalAlignment> HorizontalAlignmentProperty
        {
            get { return this.horizontalAlignmentProperty; }
            private set { this.horizontalAlignmentProperty = value; }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the text belonging to this settings.
        /// </summary>
        /// <value>The horizontal alignment used to render the text.</value>
        public HorizontalAlignment HorizontalAlignment
        {
            get { return this.horizontalAlignmentProperty.Value; }
            set { this.horizontalAlignmentProperty.Value = value; }
        }

        /// <summary>
        /// Gets the underlying property representing the bold toggle of the text
        /// belonging to this settings.
        /// </summary>
        /// <value>The property referencing the bold toggle used to render the text.</value>
        public DefaultedProperty<bool> BoldProperty
        {
            get { return this.boldProperty; }
            private set { this.boldProperty = value; }
        }

        /// <summary>
        /// Gets or sets the toggle for bold text of the text belonging to this settings.
        /// </summary>
        /// <value>The toggle for bold text used to render the text.</value>
        public bool Bold
        {
            get { return this.boldProperty.Value; }
            set { this.boldProperty.Value = value; }
        }

        /// <summary>
        /// Gets the underlying property representing the italic toggle of the text
        /// belonging to this settings.
        /// </summary>
        /// <value>The property referencing the italic toggle used to render the text.</value>
        public DefaultedProperty<bool> ItalicProperty
        {
            get { return this.italicProperty; }
            private set { this.italicProperty = value; }
        }

        /// <summary>
        /// Gets or sets the toggle for italic text of the text belonging to this settings.
        /// </summary>
        /// <value>The toggle for italic text used to render the text.</value>
        public bool Italic
        {
            get { return this.italicProperty.Value; }
            set { this.italicProperty.Value = value; }
        }

        /// <summary>
        /// Gets the underlying property representing the underline toggle of the text
        /// belonging to this settings.
        /// </summary>
        /// <value>The property referencing the underline toggle used to render the text.</value>
        public DefaultedProperty<bool> UnderlinedProperty
        {
            get { return this.underlinedProperty; }
            private set { this.underlinedProperty = value; }
        }

        /// <summary>
        /// Gets or sets the toggle for underlined text of the text belonging to this settings.
        /// </summary>
        /// <value>The toggle for underlined text used to render the text.</value>
        public bool Underlined
        {
            get { return this.underlinedProperty.Value; }
            set { this.underlinedProperty.Value = value; }
        }

        #endregion

        #region Utility

        /// <summary>
        /// Creates the value chooser for this object.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        /// <returns>The value chooser.</returns>
        private static DeserializerValueChooser<ITextSettings> CreateValueChooser(IObjectSource objectSource)
        {
            return new DeserializerValueChooser<ITextSettings>(objectSource);
        }

        /// <summary>
        /// Gets the value of the specified property.
        /// </summary>
        /// <typeparam name="TType">The type of the type.</typeparam>
        /// <param name="name">The name.</param>
        /// <returns>The value or default.</returns>
        public TType GetValue<TType>(string name)
        {
            // Names are compared by ordinal string equality against the static property-name
            // fields, so matching is case-sensitive.
            if (name == FontFamilyPropertyName)
            {
                // TType must match the property's actual type; asking for, say, int on FontSize
                // throws InvalidCastException at the unboxing cast.
                return (TType)(object)FontFamily;
            }

            if (name == FontSizePropertyName)
            {
                return (TType)(object)FontSize;
            }

            if (name == HorizontalAlignmentPropertyName)
            {
                return (TType)(object)HorizontalAlignment;
            }

            if (name == BoldPropertyName)
            {
                return (TType)(object)Bold;
            }

            if (name == ItalicPropertyName)
            {
                return (TType)(object)Italic;
            }

            if (name == UnderlinedPropertyName)
            {
                return (TType)(object)Underlined;
            }

            // An unknown or null name gives default(TType), for example null for string or 0.0 for
            // double, and no error is raised.
            return default(TType);
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Serializes the specified serializer.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        public void Serialize(ISerializer serializer)
        {
            // The node name and version are written before the properties, and the properties
            // follow in a fixed order that a reader of version 1.0 data relies on.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            this.fontFamilyProperty.Serialize(serializer);
            this.fontSizeProperty.Serialize(serializer);
            this.horizontalAlignmentProperty.Serialize(serializer);
            this.boldProperty.Serialize(serializer);
            this.italicProperty.Serialize(serializer);
            this.underlinedProperty.Serialize(serializer);
        }

        #endregion

        #region IChanged Members

        /// <summary>
        /// Gets a value indicating whether this object or any of its members have changed.
        /// </summary>
        /// <returns><c>true</c> if this object or any of its members have changed; otherwise, <c>false</c>.</returns>
        public bool IsChanged()
        {
            // The factory's own change state is checked first, then each property; any single
            // change marks the whole settings object as changed.
            return
                this.propertyFactory.IsChanged() ||
                this.FontFamilyProperty.IsChanged() ||
                this.FontSizeProperty.IsChanged() || 
                this.HorizontalAlignmentProperty.IsChanged() ||
                this.BoldProperty.IsChanged() ||
                this.ItalicProperty.IsChanged() ||
                this.UnderlinedProperty.IsChanged();
        }

        /// <summary>
        /// Resets IsChanged to <code>false</code>.
        /// </summary>
        public void ResetIsChanged()
        {
            // Every flag that IsChanged reads is cleared here, so a later IsChanged returns false
            // until a new edit is made.
            this.propertyFactory.ResetIsChanged();
            this.FontFamilyProperty.ResetIsChanged();
            this.FontSizeProperty.ResetIsChanged();
            this.HorizontalAlignmentProperty.ResetIsChanged();
            this.BoldProperty.ResetIsChanged();
            this.ItalicProperty.ResetIsChanged();
            this.UnderlinedProperty.ResetIsChanged();
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Used to toggle whether the specified <see cref="TextSettings"/> is using defaults
        /// </summary>
        /// <param name="useDefaults">indicates whether defaults should be used</param>
        public void UseDefaults(bool useDefaults)
        {
            // Each property gets the same flag, so callers cannot switch defaults for one
            // attribute through this method.
            this.FontFamilyProperty.UseDefault = useDefaults;
            this.FontSizeProperty.UseDefault = useDefaults;
            this.HorizontalAlignmentProperty.UseDefault = useDefaults;
            this.BoldProperty.UseDefault = useDefaults;
            this.ItalicProperty.UseDefault = useDefaults;
            this.UnderlinedProperty.UseDefault = useDefaults;
        }
        #endregion
        #region Field Definitions

        /// <summary>
        /// Gets the name of the FontFamily property.
        /// </summary>
        public static readonly string FontFamilyPropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.FontFamily);

        /// <summary>
        /// Gets the name of the FontSize property.
        /// </summary>
        public static readonly string FontSizePropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.FontSize);

        /// <summary>
        /// Gets the name of the HorizontalAlignment property.
        /// </summary>
        public static readonly string HorizontalAlignmentPropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.HorizontalAlignment);

        /// <summary>
        /// Gets the name of the Bold property.
        /// </summary>
        public static readonly string BoldPropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.Bold);

        /// <summary>
        /// Gets the name of the Italic property.
        /// </summary>
        public static readonly string ItalicPropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.Italic);

        /// <summary>
        /// Gets the name of the Underlined property.
        /// </summary>
        public static readonly string UnderlinedPropertyName = TypeUtil.GetPropertyName<TextSettings>(x => x.Underlined);

        /// <summary>
        /// The value provider
        /// </summary>
        private const string ValueProvider = "ValueProvider";

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Only the factory is disposed; the property objects it created are not disposed
            // individually here.
            this.propertyFactory.Dispose();
        }

        #endregion
    }
}
