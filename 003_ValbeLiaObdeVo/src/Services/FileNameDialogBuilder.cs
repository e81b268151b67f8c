/*
 * Static factory for preset dialog services. Each method returns a new SaveFileDialogService,
 * OpenFileDialogService or OpenFolderDialogService with file name, default extension and filter
 * already set, and some also set an initial directory or filter index. Filters use the
 * "description|pattern" form of the platform dialogs, with some descriptions taken from localized
 * Resources strings. The caller then calls ShowDialog and reads the result from FileName or
 * FolderPath.
 */
using ValbeLia.ObdeVo.Properties;
using System;

namespace ValbeLia.ObdeVo.Services
{
    public static class FileNameDialogBuilder
    {
        public static IFileNameDialogService CreateSaveTxtFileDialog()
        {
            // The name starts empty, so the user has to type one.
            return new SaveFileDialogService()
            {
                FileName = String.Empty,
                DefaultExt = ".txt",
                Filter = "Text Documents (.txt)|*.txt"
            };
        }

        public static IFileNameDialogService CreateSavePdfFileDialog()
        {
            // The localized Report text is offered as the starting file name.
            return new SaveFileDialogService()
            {
                FileName = Resources.Report,
                DefaultExt = ".pdf",
                Filter = $"{Resources.PdfDocumentsPhrase} (.pdf)|*.pdf"
            };
        }

        public static IFileNameDialogService CreateOpenImageFileDialog()
        {
            // The one list is used both as the visible text and as the match pattern; semicolons
            // separate the patterns inside a single filter entry.
            string validImageList
                = "*.jpg;*.jpeg;*.gif;*.bmp;*.png;*.tif";

            return new OpenFileDialogService()
            {
                FileName = "",
                DefaultExt = ".jpg",
                Filter = $"{Resources.ImageFilesPhrase} ({validImageList})|{validImageList}"
            };
        }

        /// <summary>
        /// The empty-string defaults mean no preselected folder and no description; null arguments
        /// become empty through the FolderPath and Description setters.
        /// </summary>
        public static IFolderBrowseDialogService CreateFolderBrowseDialog(string folderPath = "", string description = "")
        {
            var dlg = new OpenFolderDialogService
            {
                FolderPath = folderPath,
                Description = description,
            };
            return dlg;
        }
        public static IFileNameDialogService CreateOpenRepositoryBackupFileDialog()
        {
            return new OpenFileDialogService()
            {
                FileName = "",
                DefaultExt = ".zip",
                Filter = "Zip Files (.Zip)|*.zip"
            };
        }

        public static IFileNameDialogService CreateSaveLogsToZipFileDialog()
        {
            return new SaveFileDialogService()
            {
                FileName = "Logs",
                DefaultExt = ".zip",
                Filter = "Zip Files (.Zip)|*.zip",
            };
        }

        /// <summary>
        /// FilterIndex counts from 1 in the platform dialog, so 1 selects the only zip entry.
        /// </summary>
        public static IFileNameDialogService CreateOpenZipFileDialog(string initialDirectory)
        {
            return new OpenFileDialogService()
            {
                FileName = "",
                DefaultExt = ".zip",
                Filter = $"{Resources.ZipFilePhrase} (.Zip)|*.zip",
                FilterIndex = 1,
                InitialDirectory = initialDirectory,
            };
        }

        /// <summary>
        /// Unlike the open variant, the save dialog ignores an InitialDirectory that does not
        /// exist.
        /// </summary>
        public static IFileNameDialogService CreateSaveZipFileDialog(string initialDirectory)
        {
            return new SaveFileDialogService()
            {
                FileName = "",
                DefaultExt = ".zip",
                Filter = "Zip Files (.Zip)|*.zip",
                FilterIndex = 1,
                InitialDirectory = initialDirectory,
            };
        }

        public static IFileNameDialogService CreateOpenRtfFileDialog()
        {
            return new OpenFileDialogService
            {
                FileName = "",
                DefaultExt = ".rtf",
                Filter = $"{Resources.RichTextFilesPhrase} (*.rtf)|*.rtf",
            };
        }

        /// <summary>
        /// Both optional values prefill the dialog; a null fileName becomes empty through its
        /// setter, while a null folderPath stays null until the save dialog replaces it with an
        /// empty string.
        /// </summary>
        public static IFileNameDialogService CreateSaveRtfFileDialog(string fileName = "", string folderPath = "")
        {
            return new SaveFileDialogService
            {
                FileName = fileName,
                InitialDirectory = folderPath,
                DefaultExt = ".rtf",
                Filter = $"{Resources.RichTextFilesPhrase} (.rtf)|*.rtf",
            };
        }
    }
}
