using System.Windows;

namespace ValbeLia.ObdeVo.Configurations
{
    /// <summary>
    /// The attributes of a printed text.
    /// </summary>
    public interface ITextSettings
    {
        string FontFamily { get; }

        double FontSize { get; }

        HorizontalAlignment HorizontalAlignment { get; }

        bool Bold { get; }

        bool Italic { get; }

        bool Underlined { get; }
    }
}
