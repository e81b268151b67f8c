namespace ValbeLia.ObdeVo.Services
{
    /// <summary>
    /// Opens a file in the viewer the system has for it.
    /// </summary>
    public interface IViewService
    {
        void View(string path);
    }
}
