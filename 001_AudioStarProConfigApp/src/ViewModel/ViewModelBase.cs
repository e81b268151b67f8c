namespace AudioStarProConfigApp.ViewModel
{
    /// <summary>
    /// MvvmLight's view model base, with the PostPropertyChanged name the view models use.
    /// </summary>
    public class ViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        protected void PostPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
