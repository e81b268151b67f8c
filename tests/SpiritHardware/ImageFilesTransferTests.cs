/*
 * Sends a red 1890 by 190 PNG as the print logo and three bytes as symbols through the
 * IImageFilesTransfer of a connected Fit100. It then reads back SD/Image: a 945 by 190
 * PrintLogo.bmp and a symbols file holding the same bytes.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Spirit.SpiritHardware;

namespace Tests.SpiritHardware
{
    [Collection("Instrument")]
    public class ImageFilesTransferTests : InstrumentFolderTest
    {
        [Fact]
        public void PrintLogoAndSymbolsAreWrittenToTheImageFolder()
        {
            var transfer = Connected(SpiritHardwareFactory.CreateHardware(HardwareId.Fit100)).GetInterface<IImageFilesTransfer>();
            var source = new MemoryStream();
            using (var logo = new Bitmap(1890, 190))
            {
                using (var canvas = Graphics.FromImage(logo))
                {
                    canvas.Clear(Color.Red);
                }

                logo.Save(source, ImageFormat.Png);
            }

            // Save leaves the stream at its end, so it is rewound for the transfer to read the PNG
            // from its first byte.
            source.Position = 0;
            transfer.TransferPrintLogo(source);
            transfer.TransferSymbols(new MemoryStream(new byte[] { 1, 2, 3 }));

            using (var printLogo = new Bitmap(this.InFolder("SD", "Image", "PrintLogo.bmp")))
            {
                // The width is halved from 1890 to 945 at the same height; at x 900 the pixel at y
                // 40 keeps the red, while the one at y 150 is white.
                Assert.Equal(new Size(945, 190), printLogo.Size);
                Assert.Equal(Color.Red.ToArgb(), printLogo.GetPixel(900, 40).ToArgb());
                Assert.Equal(Color.White.ToArgb(), printLogo.GetPixel(900, 150).ToArgb());
            }

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(this.InFolder("SD", "Image", "User Defined.iasymbin")));
        }
    }
}
