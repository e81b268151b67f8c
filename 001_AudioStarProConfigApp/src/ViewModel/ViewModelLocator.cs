/*
 * Gives XAML bindings one object whose properties hand out the application's view models from the
 * MvvmLight SimpleIoc container. The static constructor runs once, before the type is first used.
 * It makes SimpleIoc.Default the provider behind CommonServiceLocator and registers each view
 * model type. Every getter then asks ServiceLocator.Current for an instance. SimpleIoc returns the
 * same default instance of a type on each request, so repeated reads share one view model, even
 * across separate locator objects.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace AudioStarProConfigApp.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        static ViewModelLocator()
        {
            
            // Must come before any getter runs, because ServiceLocator.Current has no provider
            // until this line sets one.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Register ViewModels with its binding view below
            SimpleIoc.Default.Register<MainViewModel>();

            // Order:  Instrument, Audiometry, about, log, settings
            // Instrument Tab
            SimpleIoc.Default.Register<InstrumentViewModel>();
            // Registering only records the type. No view model is built until the first
            // GetInstance call for it, so nothing is constructed while the locator starts.
            SimpleIoc.Default.Register<InstrumentGeneralViewModel>();
            SimpleIoc.Default.Register<InstrumentFacilityInfoViewModel>();
            SimpleIoc.Default.Register<InstrumentPrintingViewModel>();
            SimpleIoc.Default.Register<InstrumentSecurityViewModel>();

            // Audiometry tab
            SimpleIoc.Default.Register<AudiometryGeneralViewModel>();
            // These are the audiometry tab's pages, registered in the same order as their getters
            // below.
            SimpleIoc.Default.Register<AudiometryToneViewModel>();
            SimpleIoc.Default.Register<AudiometrySpeechViewModel>();
            SimpleIoc.Default.Register<AudiometryWordListsViewModel>();
            SimpleIoc.Default.Register<AudiometryNormValuesViewModel>();

            SimpleIoc.Default.Register<AboutViewModel>();
            SimpleIoc.Default.Register<LogViewModel>();

            // Each type exposed by a getter in this class is registered here. A new view model
            // property needs a matching Register line.
            SimpleIoc.Default.Register<ConfigureViewModel>();
        }


        // Shared ViewModels
        public MainViewModel MainViewModel
        {
            get
            {
                // Resolves on every read instead of caching in a field. The locator keeps no state
                // of its own, and the container owns the instances.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public AboutViewModel AboutViewModel
        {
            get
            {
                // Shared across views: every binding to this property reaches the same container
                // instance.
                return ServiceLocator.Current.GetInstance<AboutViewModel>();
            }
        }

        public LogViewModel LogViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LogViewModel>();
            }
        }

        public ConfigureViewModel ConfigureViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ConfigureViewModel>();
            }
        }

        // ViewModels for Pages/Tabs

        // Instrument Tab
        public InstrumentViewModel InstrumentViewModel
        {
            get
            {
                // Tab page view models are resolved the same way as the shared ones. Two pages
                // that bind the same property work on one object.
                return ServiceLocator.Current.GetInstance<InstrumentViewModel>();
            }
        }

        public InstrumentGeneralViewModel InstrumentGeneralViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<InstrumentGeneralViewModel>();
            }
        }

        public InstrumentFacilityInfoViewModel InstrumentFacilityInfoViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<InstrumentFacilityInfoViewModel>();
            }
        }

        public InstrumentPrintingViewModel InstrumentPrintingViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<InstrumentPrintingViewModel>();
            }
        }

        public InstrumentSecurityViewModel InstrumentSecurityViewModel
        {
            get
            {
                // The instrument tab's last page, matching the last instrument registration above.
                return ServiceLocator.Current.GetInstance<InstrumentSecurityViewModel>();
            }
        }

        //Audiometry tab
        //Audiometry General
        public AudiometryGeneralViewModel AudiometryGeneralViewModel
        {
            get
            {
                // The audiometry tab begins here, mirroring the second registration group.
                return ServiceLocator.Current.GetInstance<AudiometryGeneralViewModel>();
            }
        }

        public AudiometryToneViewModel AudiometryToneViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AudiometryToneViewModel>();
            }
        }

        public AudiometrySpeechViewModel AudiometrySpeechViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AudiometrySpeechViewModel>();
            }
        }

        public AudiometryWordListsViewModel AudiometryWordListsViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AudiometryWordListsViewModel>();
            }
        }

        public AudiometryNormValuesViewModel AudiometryNormValuesViewModel
        {
            get
            {
                // The last page getter. Every getter in this class resolves a type registered in
                // the static constructor.
                return ServiceLocator.Current.GetInstance<AudiometryNormValuesViewModel>();
            }
        }

        /// <summary>
        /// Cleanup has an empty body. Calling it leaves every resolved view model alive in the
        /// container.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
