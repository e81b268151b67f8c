namespace ValbeLia.ObdeVo.Framework.Property
{
    /// <summary>
    /// A property as its <see cref="PropertyFactory{TOwner}"/> handles it, whatever its value type.
    /// </summary>
    internal interface IProperty : IChanged, ISerializable
    {
        string Name { get; }

        object Value { get; }

        bool IsEditable { set; }
    }
}
