/*
 * Prepares files and writes them into the device's image folder through an IFileHandler.
 * TransferPrintLogo decodes any image the drawing library can read and scales it to fit a fixed
 * 945×190 canvas. It draws it at the top-left on a white background, saves the result as BMP, and
 * stores the bytes as PrintLogo.bmp. TransferSymbols copies a stream's bytes unchanged to a fixed
 * symbol file name. FileHandler is assigned from outside; SpiritHardware sets it lazily and clears
 * it when the connection ends.
 */
namespace ZALNERO.Spirit.SpiritHardware
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;

    using ZALNERO.Common.GeneralHardware.Auxiliary;

    internal class ImageFilesTransfer : IImageFilesTransfer
    {
        public bool CanTransferPrintLogo => true;

        public IFileHandler FileHandler { get; set; }

        public void TransferPrintLogo(Stream imageStream)
        {
            using (var sourceImage = Image.FromStream(imageStream))
            {
                // The target size is fixed at 945×190 pixels, 24-bit RGB, whatever the source
                // size.
                using (var printLogoImage = new Bitmap(945, 190, PixelFormat.Format24bppRgb))
                {
                    using (var imageCanvas = Graphics.FromImage(printLogoImage))
                    {
                        // Without a file handler, the method returns before drawing or writing
                        // anything. The source image has still been decoded by this point, so an
                        // unreadable stream fails even here.
                        if (this.FileHandler == null)
                        {
                            return;
                        }

                        var sourceWidth = (float)sourceImage.Width;
                        var sourceHeight = (float)sourceImage.Height;

                        // Scales uniformly so the whole image fits. For example, a 1890×190 source
                        // gives min(190/190, 945/1890) = 0.5 and is drawn at 945×95. The lower 95
                        // rows stay white.
                        float scale = Math.Min(printLogoImage.Height / sourceHeight, printLogoImage.Width / sourceWidth);
                        
                        imageCanvas.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        // Fills the canvas white first, so any area the scaled image does not
                        // cover ends up white rather than black.
                        imageCanvas.FillRectangle(Brushes.White, 0, 0, printLogoImage.Width, printLogoImage.Height);
                        imageCanvas.DrawImage(sourceImage, 0, 0, sourceWidth * scale, sourceHeight * scale);

                        var resultStream = new MemoryStream();
                        printLogoImage.Save(resultStream, ImageFormat.Bmp);
                        resultStream.Flush();
                        // Rewinds to the start so the following Read copies the saved bitmap from
                        // its first byte.
                        resultStream.Position = 0;

                        var buffer = new byte[resultStream.Length];
                        resultStream.Read(buffer, 0, buffer.Length);

                        var targetPath = this.FileHandler.GetFolderPath(DirectoryLocation.Image) + "PrintLogo.bmp";
                        this.FileHandler.SetFile(targetPath, buffer);
                    }
                }
            }
        }

        public bool CanTransferSymbols => true;

        /// <summary>
        /// Expects FileHandler to be set already; SpiritHardware.GetInterface fills it when it
        /// hands out this object. The stream must support Length, and its bytes from the current
        /// position are stored as they are.
        /// </summary>
        public void TransferSymbols(Stream symbolStream)
        {
            var buffer = new byte[symbolStream.Length];
            symbolStream.Read(buffer, 0, buffer.Length);
            
            var targetPath = this.FileHandler.GetFolderPath(DirectoryLocation.Image) + @"User Defined.iasymbin";
            this.FileHandler.SetFile(targetPath, buffer);
        }
    }
}
