/*
 * Holds the text and visibility of a progress display as bindable properties. MvvmLight's Set
 * raises a change notification only when the new value differs from the stored one.
 */
using GalaSoft.MvvmLight;
using GsiConfigurationResources.Properties;
using System.Windows;

namespace AudioStarProConfigApp.ViewModel
{
    public class ProgressWithMessageViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Starts with the PleaseWait resource text.
        /// </summary>
        private string message = Resources.PleaseWait;

        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                Set(ref message, value);
            }
        }

        /// <summary>
        /// Starts collapsed, so the display stays hidden until something sets Visibility.
        /// </summary>
        private Visibility visibility = Visibility.Collapsed;

        public Visibility Visibility
        {
            get
            {
                return visibility;
            }

            set
            {
                Set(ref visibility, value);
            }
        }
        #endregion Properties
    }

}
