namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// Receives the state of one object: its name and its named values, in any order.
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// Sets the name of the object being written.
        /// </summary>
        string Name { set; }

        /// <summary>
        /// Writes a named value: a simple value, or a list of <see cref="ISerializable"/> objects.
        /// A null value is not written.
        /// </summary>
        void Write(string name, object value);
    }
}
