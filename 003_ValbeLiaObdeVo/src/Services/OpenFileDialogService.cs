/*
 * Opens the Win32 open-file dialog with the stored settings and, if the user confirms, copies the
 * chosen path into FileName; the return value says whether a file was chosen.
 */
using System;
using Microsoft.Win32;

namespace ValbeLia.ObdeVo.Services
{
    public class OpenFileDialogService : FileNameDialogService
    {
        public override bool ShowDialog()
        {
            // An unset start folder falls back to the desktop, and the fallback is stored in
            // InitialDirectory, so later calls keep it.
            if (String.IsNullOrEmpty(InitialDirectory))
            {
                InitialDirectory
                    = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            var openFileDialog = new OpenFileDialog
            {
                FileName = FileName,
                DefaultExt = DefaultExt,
                Filter = Filter,
                FilterIndex = FilterIndex,
                InitialDirectory = InitialDirectory,
            };

            bool? result = openFileDialog.ShowDialog();

            // ShowDialog returns null or false when the dialog is cancelled; only true counts as a
            // choice.
            bool dialogAction = result == true;

            if (dialogAction)
            {
                FileName = openFileDialog.FileName;
            }

            return dialogAction;
        }
    }
}
