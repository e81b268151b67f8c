/*
 * Opens the Win32 save dialog with the stored settings and, if the user confirms, writes the
 * chosen path to FileName; the return value says whether the user confirmed.
 */
using Microsoft.Win32;
using System.IO;

namespace ValbeLia.ObdeVo.Services
{
    public class SaveFileDialogService : FileNameDialogService
    {
        public override bool ShowDialog()
        {
            // Directory.Exists is false for a missing, null or empty path, so the dialog then gets
            // an empty string and picks its own start folder; InitialDirectory itself stays as it
            // was.
            string validInitialDirectory = !Directory.Exists(InitialDirectory) 
                ? "" : InitialDirectory;

            var saveFileDialog = new SaveFileDialog()
            {
                FileName = FileName,
                DefaultExt = DefaultExt,
                Filter = Filter,
                FilterIndex = FilterIndex,
                InitialDirectory = validInitialDirectory
            };

            bool? result = saveFileDialog.ShowDialog();

            bool dialogAction = result == true;

            if (dialogAction)
            {
                FileName = saveFileDialog.FileName;
            }

            return dialogAction;
        }
    }
}
