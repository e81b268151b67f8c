/*
 * Represents an immutable option with a selection flag, a name and a list position, built
 * directly, copied from another option or read back from an object source; the copy and read paths
 * both hand a value chooser to one private constructor, so each value is picked by the same lambda
 * and key pair.
 */
using ValbeLia.ObdeVo.Framework.Property;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// A named option with a place in a list, which may be selected.
    /// </summary>
    public class OrderedOption : IOrderedOption, ICustomSerializable, ISerializable
    {
        /// <summary>
        /// The root node moniker identifier.
        /// </summary>
        public const string Moniker = "OrderedOption";

        public static readonly string IsSelectedPropertyName = TypeUtil.GetPropertyName<OrderedOption>(x => x.IsSelected);

        public static readonly string NamePropertyName = TypeUtil.GetPropertyName<OrderedOption>(x => x.Name);

        public static readonly string PositionPropertyName = TypeUtil.GetPropertyName<OrderedOption>(x => x.Position);

        /// <summary>
        /// Defaults to unselected, an empty name and position 0.
        /// </summary>
        public OrderedOption()
            : this(false, string.Empty, 0)
        {
        }

        public OrderedOption(IOrderedOption other)
            : this(new DelegateValueChooser<IOrderedOption>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))))
        {
        }

        public OrderedOption(bool isSelected, string name, int position)
        {
            IsSelected = isSelected;
            Name = name;
            Position = position;
        }

        public OrderedOption(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IOrderedOption>(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))))
        {
        }

        /// <summary>
        /// Each Choose call takes a lambda for the value and yields a function that is then applied
        /// to the serialized key.
        /// </summary>
        private OrderedOption(IValueChooser<IOrderedOption> chooser)
            : this(
                chooser.Choose(x => x.IsSelected)(IsSelectedPropertyName),
                chooser.Choose(x => x.Name)(NamePropertyName),
                chooser.Choose(x => x.Position)(PositionPropertyName))
        {
        }

        /// <summary>
        /// Get-only, so these values are set only by the constructors.
        /// </summary>
        public bool IsSelected { get; }

        public string Name { get; }

        public int Position { get; }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            serializer.Write(IsSelectedPropertyName, IsSelected);
            // A null Name is not written, by the serializer's rule, whereas the empty name from
            // the default constructor is not null and so is written.
            serializer.Write(NamePropertyName, Name);
            serializer.Write(PositionPropertyName, Position);
        }
    }
}
