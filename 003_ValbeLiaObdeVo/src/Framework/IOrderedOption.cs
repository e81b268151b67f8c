namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// A named option with a place in a list, which may be selected.
    /// </summary>
    public interface IOrderedOption
    {
        bool IsSelected { get; }

        string Name { get; }

        int Position { get; }
    }
}
