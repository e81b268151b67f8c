/*
 * Opens a file in whatever program the shell associates with it, and does nothing for a null or
 * empty path.
 */
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Properties;
using NLog;
using System;
using System.Diagnostics;

namespace ValbeLia.ObdeVo.Services
{
    public class ViewService : IViewService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void View(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                var psi = new ProcessStartInfo
                {
                    Verb = "open",
                    WindowStyle = ProcessWindowStyle.Normal,
                    FileName = path,
                    UseShellExecute = true,
                };

                // Disposing the Process right after Start releases only its handle; the launched
                // program keeps running.
                using (var process = new Process { StartInfo = psi })
                {
                    process.Start();
                }
            }
            catch (Exception exception)
            {
                // Whatever the cause of a failed launch, it is logged with the path and rethrown
                // as a FrameworkException carrying the missing-viewer message.
                Logger.Warn(exception.Message);
                Logger.Warn(path);
                throw new FrameworkException(Resources.MissingPdfViewerPhrase);
            }
        }
    }
}
