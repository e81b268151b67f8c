namespace ValbeLia.ObdeVo.Services
{
    /// <summary>
    /// A dialog that lets the user choose a file name.
    /// </summary>
    public interface IFileNameDialogService : System.Runtime.Serialization.ISerializable
    {
        string FileName { get; set; }

        /// <summary>
        /// Shows the dialog; true when the user accepted a file name.
        /// </summary>
        bool ShowDialog();
    }
}
