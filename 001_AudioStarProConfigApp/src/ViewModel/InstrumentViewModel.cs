/*
 * Supplies the instrument tab's picture: the constructor picks one of two images from the
 * application's resources according to AppSupport.Instance.IsAsp, and exposes it through the
 * get-only ImageSource.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AudioStarProConfigApp.Helpers;
using ConfigBase.Logging;
using NLog;

namespace AudioStarProConfigApp.ViewModel
{
    /// ****************************************************
    /// <summary>
    /// View Model for the instrument tab
     /// </summary>
    /// ****************************************************
    public class InstrumentViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// ****************************************************
        /// <summary>
        /// Constructor
        /// </summary>
        /// ****************************************************
        public InstrumentViewModel()
        {  
            // Chosen once at construction, so a later change of IsAsp does not change the image;
            // the pack URIs load resources built into the application.
            ImageSource = AppSupport.Instance.IsAsp? new BitmapImage(new Uri(@"pack://application:,,,/Resources/AudioStar Pro.png")) : new BitmapImage(new Uri(@"pack://application:,,,/Resources/Pello.png"));
        }

        public ImageSource ImageSource { get; }

        /// ****************************************************
        /// <summary>
        /// Logger to log events
        /// </summary>
        /// ****************************************************
        private static readonly NLog.Logger log = GsiLogger.Instance.GetLogger(typeof(InstrumentViewModel));
    }
}
