namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// An object that knows whether it was edited since its change state was last reset.
    /// </summary>
    public interface IChanged
    {
        bool IsChanged();

        void ResetIsChanged();
    }
}
