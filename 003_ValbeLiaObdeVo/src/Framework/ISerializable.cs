namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// An object that writes its state to an <see cref="ISerializer"/>.
    /// </summary>
    public interface ISerializable
    {
        void Serialize(ISerializer serializer);
    }
}
