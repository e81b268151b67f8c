/*
 * Opens the Windows Forms folder browser at FolderPath and stores the selected folder back only
 * when the user presses OK; the return value reports that choice.
 */
using System.Windows.Forms;

namespace ValbeLia.ObdeVo.Services
{
    class OpenFolderDialogService : ObdeVo.Services.FolderBrowseDialogService
    {
        public override bool ShowDialog()
        {
            var dlg = new FolderBrowserDialog()
            {
                SelectedPath = FolderPath,
                Description = Description
            };

            bool isValidSelectionMade =
                (dlg.ShowDialog() == DialogResult.OK);

            if (isValidSelectionMade)
            {
                FolderPath = dlg.SelectedPath;
            }

            return isValidSelectionMade;
        }
    }
}
