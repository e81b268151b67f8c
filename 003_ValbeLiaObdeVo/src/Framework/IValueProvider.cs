namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// Supplies named values, such as the defaults of a <see cref="Property.DefaultedProperty{T}"/>.
    /// </summary>
    public interface IValueProvider
    {
        TType GetValue<TType>(string name);
    }
}
