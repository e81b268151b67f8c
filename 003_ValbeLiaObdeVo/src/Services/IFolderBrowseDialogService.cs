namespace ValbeLia.ObdeVo.Services
{
    /// <summary>
    /// A dialog that lets the user choose a folder.
    /// </summary>
    public interface IFolderBrowseDialogService : System.Runtime.Serialization.ISerializable
    {
        string FolderPath { get; set; }

        string Description { get; set; }

        /// <summary>
        /// Shows the dialog; true when the user accepted a folder, which is then in FolderPath.
        /// </summary>
        bool ShowDialog();
    }
}
