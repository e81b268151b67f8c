using System;
using System.Windows;

namespace ConfigBase.Controls
{
    /// <summary>
    /// The report logo preview: the logo image with the facility information beside it.
    /// </summary>
    public class ReportLogoViewModel
    {
        public string Address { get; set; }
        public string LogoPath { get; set; }
        public string FacilityName { get; set; }
        public string Phone { get; set; }
        public string WebAddress { get; set; }
        public string FontName { get; set; }
        public int FontSize { get; set; }
        public HorizontalAlignment LogoHorizontalAlignment { get; set; }
        public HorizontalAlignment TextHorizontalAlignment { get; set; }
        public Visibility FacilityInfoVisibility { get; set; }
        public FrameworkElement ReportLogoView { get; }

        public void EnableChangeDetection(bool enable)
        {
            throw new NotImplementedException();
        }

        public byte[] RenderLogo()
        {
            throw new NotImplementedException();
        }
    }
}
