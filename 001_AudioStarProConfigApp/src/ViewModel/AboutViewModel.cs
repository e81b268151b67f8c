using System;
using System.Reflection;

namespace AudioStarProConfigApp.ViewModel
{
 using AudioStarProConfigApp.Helpers;
 using AudioStarProConfigApp.Utilities;
 using GalaSoft.MvvmLight;

 public class AboutViewModel : ViewModelBase
 {
  private static readonly string copyrightPhrase;
  private static readonly string productName;
  private static readonly Version version;
  private static readonly string buildDateString;

  /// <summary>
  /// Runs once per AppDomain, so these values are fixed at first use; an exception here makes every
  /// later use of this type throw TypeInitializationException.
  /// </summary>
  static AboutViewModel() {
   version = Assembly.GetEntryAssembly().GetName().Version;
   copyrightPhrase = ((AssemblyCopyrightAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof( AssemblyCopyrightAttribute), false)[0]).Copyright;
   productName = AppSupport.Instance.IsAsp ? AppSupport.AspTitle : AppSupport.PelloTitle;
   buildDateString = BuildDate.GetDateFromVersion( version ).ToShortDateString();
  }

  public string ApplicationName { get { return productName; } }

  public string Copyright { get { return copyrightPhrase; } }

  public string Version { get { return string.Format( "{0} {1}.{2}.{3} (Build {4})", GsiConfigurationResources.Properties.Resources.Version, version.Major, version.Minor, version.Build, version.Revision ); } }
  public string BuildDateString { get { return buildDateString; } }
 }
}
