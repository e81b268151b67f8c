using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConfigBase.Logging;
using NLog;

namespace ConfigBase.Controls
{
    /// <summary>
    /// The report logo preview: the logo image with the facility information beside it, in the
    /// strip the instrument prints at the top of its reports.
    /// </summary>
    public class ReportLogoViewModel : INotifyPropertyChanged
    {
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(ReportLogoViewModel));

        private string address;
        private string logoPath;
        private string facilityName;
        private string phone;
        private string webAddress;
        private string fontName;
        private int fontSize;
        private HorizontalAlignment logoHorizontalAlignment;
        private HorizontalAlignment textHorizontalAlignment;
        private Visibility facilityInfoVisibility;
        private ImageSource logoImage;
        private FrameworkElement reportLogoView;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Address { get => address; set => Set(ref address, value); }
        public string FacilityName { get => facilityName; set => Set(ref facilityName, value); }
        public string Phone { get => phone; set => Set(ref phone, value); }
        public string WebAddress { get => webAddress; set => Set(ref webAddress, value); }
        public string FontName { get => fontName; set => Set(ref fontName, value); }
        public int FontSize { get => fontSize; set => Set(ref fontSize, value); }
        public HorizontalAlignment LogoHorizontalAlignment { get => logoHorizontalAlignment; set => Set(ref logoHorizontalAlignment, value); }
        public HorizontalAlignment TextHorizontalAlignment { get => textHorizontalAlignment; set => Set(ref textHorizontalAlignment, value); }
        public Visibility FacilityInfoVisibility { get => facilityInfoVisibility; set => Set(ref facilityInfoVisibility, value); }

        /// <summary>
        /// The logo file; setting it loads LogoImage.
        /// </summary>
        public string LogoPath
        {
            get => logoPath;
            set
            {
                if (Set(ref logoPath, value))
                {
                    logoImage = LoadImage(value);
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LogoImage)));
                }
            }
        }

        /// <summary>
        /// The image read from LogoPath; null when there is no readable file.
        /// </summary>
        public ImageSource LogoImage => logoImage;

        /// <summary>
        /// The preview view bound to this model, created on first use.
        /// </summary>
        public FrameworkElement ReportLogoView => reportLogoView ?? (reportLogoView = new ReportLogoView { DataContext = this });

        /// <summary>
        /// Logs the call.
        /// </summary>
        public void EnableChangeDetection(bool enable)
        {
            log.Info("EnableChangeDetection method");
        }

        /// <summary>
        /// The preview rendered off-screen at its full size as JPEG bytes; null when there is no
        /// logo image.
        /// </summary>
        public byte[] RenderLogo()
        {
            log.Info("RenderLogo method");
            if (logoImage == null)
            {
                return null;
            }

            var view = new ReportLogoView { DataContext = this };
            var size = new Size(view.Width, view.Height);
            view.Measure(size);
            view.Arrange(new Rect(size));
            view.UpdateLayout();

            var bitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(view);
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        private static ImageSource LoadImage(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            try
            {
                // OnLoad reads the whole file now, so the file is not kept open.
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(Path.GetFullPath(path));
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception e)
            {
                log.Error(e, "Failed loading the logo image");
                return null;
            }
        }

        private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
