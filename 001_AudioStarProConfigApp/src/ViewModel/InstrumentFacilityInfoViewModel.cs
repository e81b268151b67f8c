/*
 * Backs the facility-information and report-logo settings: it loads facility name, address, web
 * site, telephone, logo path, font and alignment values from Config. Each change made through its
 * properties is written into ActiveConfig and mirrored into the shared ReportLogoViewModel
 * preview. Text and logo alignment are each held as three boolean flags, driven by list-box
 * selections. While facility info is added to the logo, UpdateAlignment disables the logo position
 * matching the text alignment and moves the logo off it. Key and focus commands colour text-box
 * borders at their length limit, and the browse command checks a file's header before accepting it
 * as the logo; a ReloadConfigMessage reruns initialization.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using AudioStarProConfigApp.Events.EventClasses;
using AudioStarProConfigApp.Helpers;
using ConfigBase.Controls;
using ConfigBase.Logging;
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using NLog;
using GalaSoft.MvvmLight.Messaging;
using ShelbyConfigData;
using GalaSoft.MvvmLight.CommandWpf;
using GsiConfigurationResources.Properties;
using Path = System.IO.Path;
using File = System.IO.File;


namespace AudioStarProConfigApp.ViewModel
{
    public class InstrumentFacilityInfoViewModel : ViewModelBase
    {
        #region - private members -
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(InstrumentFacilityInfoViewModel));
        private bool isAddFacilityInfoToLogo;
        private HorizontalAlignType selectedAlignmentType;
        private ListBoxItem selectedListBoxItem;
        private bool isTALeft;
        private bool isTACenter;
        private bool isTARight;
        private bool isLALeft;
        private bool isLACenter;
        private bool isLARight;
        private bool isLALeftEnabled;
        private bool isLACenterEnabled;
        private bool isLARightEnabled;
        private string name;
        private string address;
        private string website;
        private string telephone;
        private HorizontalAlignType logoHorizontalAlignment;
        private string selectedFontFamily;
        private int selectedFontSize;
        private string logoPath;
        /// <summary>
        /// Shared preview model taken from AppSupport; the property setters forward their values
        /// here so the preview follows each edit.
        /// </summary>
        private readonly ReportLogoViewModel reportLogoViewModel = AppSupport.Instance.ReportLogoViewModel;
        /// <summary>
        /// Border brushes swapped by the key and focus handlers: red when a text box is at its
        /// limit, the normal brush otherwise.
        /// </summary>
        private readonly SolidColorBrush textBoxBorderBrushNormal = new SolidColorBrush(Color.FromArgb(255, 209, 211, 212));
        private readonly SolidColorBrush textBoxBorderBrushRed = new SolidColorBrush(Colors.Red);
        /// <summary>
        /// Bound choice lists for the logo font, filled in the constructor.
        /// </summary>
        private readonly ObservableCollection<string> systemFonts = new ObservableCollection<string>();
        private readonly ObservableCollection<int> fontSizes = new ObservableCollection<int>();
        private static readonly BitmapSource reportEmptyImage = new BitmapImage(new Uri("pack://application:,,,/Resources/EmptyReportLogo.png"));
        #endregion

        #region - constructor -
        /// <summary>
        /// Commands and font lists are created first and Initialize runs last. Registering for
        /// ReloadConfigMessage lets a later reload rerun Initialize on this same instance.
        /// </summary>
        public InstrumentFacilityInfoViewModel()
        {
            log.Info("InstrumentFacilityInfoViewModel constructor");
            TextboxGotFocus = new RelayCommand<RoutedEventArgs>(OnTextboxGotFocus);
            TextboxLostFocus = new RelayCommand<RoutedEventArgs>(OnTextboxLostFocus);
            TextboxPreviewKeyDown = new RelayCommand<KeyEventArgs>(OnTextboxPreviewKeyDown);
            TextboxAddressPreviewKeyDown = new RelayCommand<KeyEventArgs>(OnTextboxAddressPreviewKeyDown);
            ClearAllCommand = new RelayCommand<RoutedEventArgs>(OnClearAllCommand);
            ClearReportImagesCommand = new RelayCommand(OnClearReportImagesCommand);
            BrowseForReportImageCommand = new RelayCommand(OnBrowseForReportImageCommand);
            reportLogoViewModel = AppSupport.Instance.ReportLogoViewModel;
            LoadSystemFonts();
            LoadFontSizes();
            Initialize();

            Messenger.Default.Register<ReloadConfigMessage>(this, ReloadConfig);
        }
        #endregion

        #region - private static fields and methods -
        /// <summary>
        /// Config is the source Initialize reads from. ActiveConfig receives every edit. Both are
        /// fetched from AppSupport on each access, so a replaced configuration object is used at
        /// once.
        /// </summary>
        private static GsiAudConfiguration Config
        {
            get { return AppSupport.Instance.Config; }
        }

        private static GsiAudConfiguration ActiveConfig
        {
            get { return AppSupport.Instance.ActiveConfig; }
        }
        #endregion

        #region - public properties -
        public string FacilityName
        {
            get { return name; }

            set
            {
                // Set returns true only when the value differs from the field, so ActiveConfig and
                // the preview change only on a real change. If a value loaded from Config equals
                // what is already held, neither is written.
                if (Set(ref name, value))
                {
                    ActiveConfig.Facility.Name = value;
                    reportLogoViewModel.FacilityName = value;
                }
            }
        }

        public string Address
        {
            get { return address; }

            set
            {
                if (Set(ref address, value))
                {
                    ActiveConfig.Facility.Address = value;
                    reportLogoViewModel.Address = value;
                }
            }
        }

        public string WebSite
        {
            get { return website; }

            set
            {
                if (Set(ref website, value))
                {
                    ActiveConfig.Facility.WebSite = value;
                    reportLogoViewModel.WebAddress = value;
                }
            }
        }

        public string Telephone
        {
            get { return telephone; }

            set
            {
                if (Set(ref telephone, value))
                {
                    ActiveConfig.Facility.Telephone = value;
                    reportLogoViewModel.Phone = value;
                }
            }
        }

        public bool IsAddFacilityInfoToLogo
        {
            get
            {
                return isAddFacilityInfoToLogo;
            }
            set
            {
                // Shows or collapses the facility text in the preview. It then reruns
                // UpdateAlignment, because which logo positions are allowed depends on this flag.
                if (Set(ref isAddFacilityInfoToLogo, value))
                {
                    ActiveConfig.DeviceSettings.Print.PrintLogo.AddFacilityInfoToLogo = value;
                    reportLogoViewModel.FacilityInfoVisibility = value ? Visibility.Visible : Visibility.Collapsed;
                    UpdateAlignment();
                }
            }
        }

        /// <summary>
        /// Private; SetTextAlignment sets it and also records it in ActiveConfig, while this setter
        /// only updates the field and the preview.
        /// </summary>
        private HorizontalAlignType TextHorizontalAlignment
        {
            get { return selectedAlignmentType; }

            set
            {
                Set(ref selectedAlignmentType, value, false);
                reportLogoViewModel.TextHorizontalAlignment = AppSupport.GetAlignmentEnum(value);
            }
        }

        /// <summary>
        /// These flags mirror TextHorizontalAlignment; SetTextAlignment assigns all three together.
        /// </summary>
        public bool IsTaLeft
        {
            get { return isTALeft; }
            set { Set(ref isTALeft, value); }
        }

        public bool IsTaCenter
        {
            get { return isTACenter; }
            set { Set(ref isTACenter, value); }
        }

        public bool IsTaRight
        {
            get { return isTARight; }
            set { Set(ref isTARight, value); }
        }

        /// <summary>
        /// Unlike the other setters, this writes ActiveConfig and the preview even when the value
        /// is unchanged.
        /// </summary>
        public HorizontalAlignType LogoHorizontalAlignment
        {
            get { return logoHorizontalAlignment; }

            set
            {
                Set(ref logoHorizontalAlignment, value);
                ActiveConfig.DeviceSettings.Print.PrintLogo.LogoAlignmentHorizontal = value;
                reportLogoViewModel.LogoHorizontalAlignment = AppSupport.GetAlignmentEnum(value);
            }
        }

        /// <summary>
        /// Each logo flag setter pushes the current LogoHorizontalAlignment to the preview, not the
        /// flag's own value.
        /// </summary>
        public bool IsLALeft
        {
            get { return isLALeft; }

            set
            {
                Set(ref isLALeft, value);
                reportLogoViewModel.LogoHorizontalAlignment = AppSupport.GetAlignmentEnum(LogoHorizontalAlignment);
            }
        }

        public bool IsLACenter
        {
            get { return isLACenter; }

            set
            {
                Set(ref isLACenter, value);
                reportLogoViewModel.LogoHorizontalAlignment = AppSupport.GetAlignmentEnum(LogoHorizontalAlignment);
            }
        }

        public bool IsLARight
        {
            get { return isLARight; }

            set
            {
                Set(ref isLARight, value);
                reportLogoViewModel.LogoHorizontalAlignment = AppSupport.GetAlignmentEnum(LogoHorizontalAlignment);
            }
        }

        /// <summary>
        /// Enable flags for the logo-position buttons, assigned by UpdateAlignment.
        /// </summary>
        public bool IsLALeftEnabled
        {
            get { return isLALeftEnabled; }
            set { Set(ref isLALeftEnabled, value); }
        }

        public bool IsLACenterEnabled
        {
            get { return isLACenterEnabled; }
            set { Set(ref isLACenterEnabled, value); }
        }

        public bool IsLARightEnabled
        {
            get { return isLARightEnabled; }
            set { Set(ref isLARightEnabled, value); }
        }

        public ObservableCollection<string> SystemFonts
        {
            get { return systemFonts; }
        }

        public string SelectedFontFamily
        {
            get { return selectedFontFamily; }

            set
            {
                if (Set(ref selectedFontFamily, value))
                {
                    ActiveConfig.DeviceSettings.Print.PrintLogo.FontName = value;
                    reportLogoViewModel.FontName = value;
                }
            }
        }

        public ObservableCollection<int> FontSizes
        {
            get { return fontSizes; }
        }

        public int SelectedFontSize
        {
            get { return selectedFontSize; }

            set
            {
                if (Set(ref selectedFontSize, value))
                {
                    ActiveConfig.DeviceSettings.Print.PrintLogo.FontSize = value;
                    reportLogoViewModel.FontSize = value;
                }
            }
        }

        public string LogoPath
        {
            get
            {
                // The getter hides the folder: a stored "D:\pics\logo.png" reads as "logo.png",
                // and null or empty comes back unchanged. The setter keeps the full path in
                // ActiveConfig and the preview.
                if (string.IsNullOrEmpty(logoPath))
                {
                    return logoPath;
                }
                return Path.GetFileName(logoPath);
            }
            set
            {
                if (Set(ref logoPath, value))
                {
                    ActiveConfig.Facility.LogoPath = value;
                    reportLogoViewModel.LogoPath = value;

                    // Forces a layout pass on the preview view when one is attached.
                    if (reportLogoViewModel.ReportLogoView != null)
                    {
                        reportLogoViewModel.ReportLogoView.UpdateLayout();
                    }
                }
            }
        }

        public ReportLogoViewModel ReportLogoViewModel
        {
            get
            {
                return reportLogoViewModel;
            }
        }

        public ListBoxItem SelectedListBoxItem
        {
            get
            {
                return selectedListBoxItem;
            }
            set
            {
                // A null selection is ignored and the previous item kept. An unknown item name is
                // stored without any further effect.
                if (value == null)
                {
                    return;
                }
                selectedListBoxItem = value;
                switch (value.Name)
                {
                    case "TALeft":
                        {
                            SetTextAlignment(HorizontalAlignType.Left);
                            break;
                        }
                    case "TACenter":
                        {
                            SetTextAlignment(HorizontalAlignType.Center);
                            break;
                        }
                    case "TARight":
                        {
                            SetTextAlignment(HorizontalAlignType.Right);
                            break;
                        }
                    // Logo choices rerun UpdateAlignment, which may move the logo again if the
                    // chosen position clashes with the text alignment.
                    case "LALeft":
                        {
                            SetLogoAlignment(HorizontalAlignType.Left);
                            UpdateAlignment();
                            break;
                        }
                    case "LACenter":
                        {
                            SetLogoAlignment(HorizontalAlignType.Center);
                            UpdateAlignment();
                            break;
                        }
                    case "LARight":
                        {
                            SetLogoAlignment(HorizontalAlignType.Right);
                            UpdateAlignment();
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        public ICommand TextboxAddressPreviewKeyDown { get; set; }
        public ICommand TextboxPreviewKeyDown { get; set; }
        public ICommand TextboxLostFocus { get; set; }
        public ICommand TextboxGotFocus { get; set; }
        public ICommand ClearAllCommand { get; set; }
        public ICommand ClearReportImagesCommand { get; set; }
        public ICommand BrowseForReportImageCommand { get; set; }
        #endregion

        #region - private methods -
        /// <summary>
        /// The message content is not used; a reload rereads everything from Config.
        /// </summary>
        private void ReloadConfig(ReloadConfigMessage obj)
        {
            Initialize();
        }
        private void Initialize()
        {
            log.Info("Initialize method");
            InitializeFacilityInformation();
            InitializeReportView();
        }

        private void InitializeFacilityInformation()
        {
            FacilityName = Config.Facility.Name;
            Address = Config.Facility.Address;
            WebSite = Config.Facility.WebSite;
            Telephone = Config.Facility.Telephone;
        }

        /// <summary>
        /// Font, facility-info flag and text alignment are applied before the logo alignment.
        /// Alignment checks run inside those earlier steps use the previous logo state; the final
        /// UpdateAlignment checks the loaded logo position against the loaded text alignment.
        /// </summary>
        private void InitializeReportView()
        {
            SelectedFontFamily = Config.DeviceSettings.Print.PrintLogo.FontName;
            SelectedFontSize = Config.DeviceSettings.Print.PrintLogo.FontSize;
            IsAddFacilityInfoToLogo = Config.DeviceSettings.Print.PrintLogo.AddFacilityInfoToLogo;
            SetTextAlignment(Config.DeviceSettings.Print.PrintLogo.TextAlignmentHorizontal);
            LogoPath = Config.Facility.LogoPath;
            SetLogoAlignment(Config.DeviceSettings.Print.PrintLogo.LogoAlignmentHorizontal);
            UpdateAlignment();
        }

        private void OnTextboxAddressPreviewKeyDown(KeyEventArgs e)
        {
            var textBox = e.Source as TextBox;
            if (textBox == null)
            {
                return;
            }

            // A key is swallowed and the border turns red when the box is full and the key is not
            // Backspace, or when Enter is pressed with LineCount already at MaxLines. For example,
            // with MaxLines 3 and three lines, Enter is blocked. Any other key restores the normal
            // border.
            if (((textBox.Text.Length == textBox.MaxLength) && (e.Key != Key.Back))
                || (((e.Key == Key.Enter) || (e.Key == Key.Return)) && (textBox.LineCount == textBox.MaxLines)))
            {
                e.Handled = true;
                textBox.BorderBrush = textBoxBorderBrushRed;
            }
            else
            {
                textBox.BorderBrush = textBoxBorderBrushNormal;
            }
        }

        private void OnTextboxPreviewKeyDown(KeyEventArgs e)
        {
            var textBox = e.Source as TextBox;
            if (textBox == null)
            {
                return;
            }

            // Unlike the address handler, this never sets Handled; only the border colour changes,
            // and the TextBox's own MaxLength limits typing.
            if ((textBox.Text.Length == textBox.MaxLength) && (e.Key != Key.Back))
            {
                textBox.BorderBrush = textBoxBorderBrushRed;
            }
            else
            {
                textBox.BorderBrush = textBoxBorderBrushNormal;
            }
        }

        private void OnTextboxLostFocus(RoutedEventArgs e)
        {
            var textBox = e.Source as TextBox;
            if (textBox == null)
            {
                return;
            }
            // Leaving a box always restores the normal border.
            textBox.BorderBrush = textBoxBorderBrushNormal;
        }

        private void OnTextboxGotFocus(RoutedEventArgs e)
        {
            var textBox = e.Source as TextBox;
            if (textBox == null)
            {
                return;
            }

            // A box that is already full shows the red border as soon as it gains focus.
            if (textBox.Text.Length == textBox.MaxLength)
            {
                e.Handled = true;
                textBox.BorderBrush = textBoxBorderBrushRed;
            }
            else
            {
                textBox.BorderBrush = textBoxBorderBrushNormal;
            }
        }

        private void OnClearAllCommand(RoutedEventArgs e)
        {
            log.Info("OnClearAllCommand method");
            // Only an explicit Yes clears anything.
            if (MessageBox.Show(Resources.ClearFacilityInfo, Resources.Configuration, MessageBoxButton.YesNo,
                MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
            {
                return;
            }

            //Clear the facility information
            FacilityName = string.Empty;
            // Each setter sends the empty value to ActiveConfig and the preview; the logo, fonts
            // and alignment are left as they are.
            Address = string.Empty;
            WebSite = string.Empty;
            Telephone = string.Empty;
        }

        private void SetTextAlignment(HorizontalAlignType alignment)
        {
            log.Info("SetTextAlignment method");
            // The flags must be set before UpdateAlignment, which reads them. ActiveConfig is
            // written here because the private property setter does not write it.
            TextHorizontalAlignment = alignment;
            IsTaCenter = TextHorizontalAlignment == HorizontalAlignType.Center;
            IsTaRight = TextHorizontalAlignment == HorizontalAlignType.Right;
            IsTaLeft = TextHorizontalAlignment == HorizontalAlignType.Left;
            ActiveConfig.DeviceSettings.Print.PrintLogo.TextAlignmentHorizontal = TextHorizontalAlignment;
            UpdateAlignment();
        }

        /// <summary>
        /// Without facility info, all three logo positions are enabled. With it, the position equal
        /// to the text alignment is disabled, and a logo sitting there moves: Center to Right,
        /// Right to Left, Left to Center. Trace: with text Right and logo Right, Right is disabled
        /// and the logo moves Left. The Left check then passes because only Right is disabled, so
        /// it stays there.
        /// </summary>
        private void UpdateAlignment()
        {
            log.Info("UpdateAlignment method");
            if (!isAddFacilityInfoToLogo)
            {
                // The chained assignment enables Right and Left, then Center copies Right.
                IsLARightEnabled = IsLALeftEnabled = !isAddFacilityInfoToLogo;
                IsLACenterEnabled = IsLARightEnabled;
                return;
            }
            IsLACenterEnabled = !IsTaCenter;
            IsLARightEnabled = !IsTaRight;
            IsLALeftEnabled = !IsTaLeft;
            if (IsLACenter && !IsLACenterEnabled)
            {
                SetLogoAlignment(HorizontalAlignType.Right);
            }
            if (IsLARight && !IsLARightEnabled)
            {
                SetLogoAlignment(HorizontalAlignType.Left);
            }
            if (IsLALeft && !IsLALeftEnabled)
            {
                SetLogoAlignment(HorizontalAlignType.Center);
            }
        }

        /// <summary>
        /// Sets the value, then the three position flags so they agree with it. This method does
        /// not call UpdateAlignment; callers that need the check call it afterwards.
        /// </summary>
        private void SetLogoAlignment(HorizontalAlignType alignment)
        {
            log.Info("SetLogoAlignment method");
            LogoHorizontalAlignment = alignment;
            IsLALeft = LogoHorizontalAlignment == HorizontalAlignType.Left;
            IsLARight = LogoHorizontalAlignment == HorizontalAlignType.Right;
            IsLACenter = LogoHorizontalAlignment == HorizontalAlignType.Center;
            ActiveConfig.DeviceSettings.Print.PrintLogo.LogoAlignmentHorizontal = LogoHorizontalAlignment;
        }

        private void LoadSystemFonts()
        {
            log.Info("LoadSystemFonts method");
            // Clearing first keeps a repeated call from duplicating names. Families are sorted by
            // their string form and their Name is added.
            systemFonts.Clear();
            foreach (var fontFamily in System.Drawing.FontFamily.Families.OrderBy(f => f.ToString()))
            {
                systemFonts.Add(fontFamily.Name);
            }
        }

        private void LoadFontSizes()
        {
            // Fixed size choices. The list is not cleared first and is filled only from the
            // constructor.
            fontSizes.Add(8);
            fontSizes.Add(9);
            fontSizes.Add(10);
            fontSizes.Add(11);
            fontSizes.Add(12);
            fontSizes.Add(15);
            fontSizes.Add(18);
            fontSizes.Add(20);
            fontSizes.Add(25);
        }

        private void OnClearReportImagesCommand()
        {
            log.Info("OnClearReportImagesCommand method");
            // An empty path clears the preview image and the path stored in ActiveConfig.
            LogoPath = string.Empty;
        }

        private void OnBrowseForReportImageCommand()
        {
            log.Info("OnBrowseForReportImageCommand method");
            // If the remembered folder no longer exists, the dialog opens with an empty initial
            // directory.
            var folderExists = Directory.Exists(AppSupport.Instance.FileDialogLastUsedFolder);
            var ofd = new OpenFileDialog
            {
                InitialDirectory = folderExists ? AppSupport.Instance.FileDialogLastUsedFolder : string.Empty,
                Multiselect = false,
            };
            ofd.ShowDialog();
            // The dialog's return value is not checked; an empty FileName is treated as a cancel.
            if (ofd.FileName.Length == 0)
            {
                return;
            }

            // The folder is remembered before validation, so the next browse starts there even
            // after a rejected file.
            AppSupport.Instance.FileDialogLastUsedFolder = Path.GetDirectoryName(ofd.FileName);

            // A rejected file leaves LogoPath unchanged.
            if (!IsValidImage(ofd.FileName))
            {
                MessageBox.Show(Resources.InvalidImage, Resources.Configuration, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            LogoPath = ofd.FileName;
        }

        /// <summary>
        /// First it compares the file's leading bytes, decoded as ASCII, against a list of
        /// signature prefixes. If none matches, it reopens the file and compares its first two
        /// bytes, read by BinaryReader as a little-endian UInt16, with a constant. An empty file
        /// returns false. Any exception is logged and gives false; for example, if no prefix
        /// matches a file shorter than two bytes, ReadUInt16 throws.
        /// </summary>
        private static bool IsValidImage(string filename)
        {
            log.Info("IsValidImage method");
            try
            {
                using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (fs.Length <= 0)
                    {
                        return false;
                    }

                    var header = new byte[30];
                    // Read may fill fewer than 30 bytes; the rest of the buffer stays zero.
                    fs.Read(header, 0, header.Length);

                    var imageType = new[]
                    {
                        "BM",
                        "GIF",
                        Encoding.ASCII.GetString(new byte[] {0x89, 0x50, 0x4E, 0x47}),
                        "MM\x00\x2a",
                        "II\x2a\x00"
                    };
                    var numberOfMatch = imageType.Count(str => Encoding.ASCII.GetString(header).StartsWith(str));
                    if (numberOfMatch > 0)
                    {
                        return true;
                    }

                    // This second stream opens while the first is still open; both use
                    // FileShare.Read, which lets them coexist.
                    using (var reader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        return reader.ReadUInt16() == 0xd8ff;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "IsValidImage");
                return false;
            }
        }
        #endregion
    }
}
