namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// Marks a type that is read back through a constructor taking an <see cref="IObjectSource"/>.
    /// </summary>
    public interface ICustomSerializable
    {
    }
}
