/*
 * Backs a WPF screen that edits four ten-point norm curves, two phoneme curves and two labelled
 * F&F, plus a yes/no display flag in the speech settings. Each point coordinate has its own string
 * property, and its setter parses the text into the matching list on ActiveConfig. Loading reads
 * only from Config. Initialize runs once in the constructor and again on every
 * ReloadConfigMessage: it applies the display flag, blanks all eighty text properties, then
 * refills them by reflection from Config and swaps fresh copied lists into ActiveConfig.
 * Keystrokes and pastes are checked against whole-number ranges, -10 to 120 for X boxes and 0 to
 * 120 for Y boxes, and unparsable text writes -11 or -1.
 */
using AudioStarProConfigApp.Events.EventClasses;
using AudioStarProConfigApp.Helpers;
using ConfigBase.Logging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using ShelbyConfigData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace AudioStarProConfigApp.ViewModel
{
    /// <summary>
    /// Derives from MvvmLight's ViewModelBase, whose Set(ref field, value) stores the value, raises
    /// PropertyChanged and returns true only when the value differs. Every text setter below relies
    /// on that return value to skip writing unchanged text into the configuration.
    /// </summary>
    public class AudiometryNormValuesViewModel : ViewModelBase
    {
        // logger object
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(AudiometryNormValuesViewModel));

        #region DataMembers

        public AudiometryNormValuesViewModel()
        {
            log.Info("AudiometryNormValuesViewModel constructor");

            // The paste command carries its validation in the can-execute delegate, which receives
            // the TextBox as its parameter and rejects text outside the column's range.
            TextboxTextPasted = new RelayCommand<object>(OnTextboxTextPasted, OnCanTextboxTextPasted);
            // Takes the raw preview-text-input arguments, so a keystroke can be stopped before it
            // reaches the box.
            PreviewTextInputCommand = new RelayCommand<TextCompositionEventArgs>(OnPreviewTextInput);
            // Registered before Initialize, so any later reload message re-reads the configuration
            // into this instance through the shared default messenger.
            Messenger.Default.Register<ReloadConfigMessage>(this, ReloadConfig);
            // Loads the flag and all curve values at construction; the same routine reruns on each
            // reload message.
            Initialize();
        }

        /// <summary>
        /// Last ListBoxItem chosen in the yes/no list; kept so the getter can return it.
        /// </summary>
        private ListBoxItem selectedListBoxItem;
        /// <summary>
        /// Backing text for each point textbox, named pText{row}{column}. Rows 3 to 12 pick point
        /// index row minus 3. Columns 0 and 1 are X and Y of the multi curve, and 2 and 3 are X and
        /// Y of the single curve. The sText fields follow the same pattern for the F&amp;F curves.
        /// </summary>
        private string pText30;
        private string pText31;
        private string pText32;
        private string pText33;
        private string pText40;
        private string pText41;
        private string pText42;
        private string pText43;
        private string pText50;
        private string pText51;
        private string pText52;
        private string pText53;
        private string pText60;
        private string pText61;
        private string pText62;
        private string pText63;
        private string pText70;
        private string pText71;
        private string pText72;
        private string pText73;
        private string pText80;
        private string pText81;
        private string pText82;
        private string pText83;
        private string pText90;
        private string pText91;
        private string pText92;
        private string pText93;
        private string pText100;
        private string pText101;
        private string pText102;
        private string pText103;
        private string pText110;
        private string pText111;
        private string pText112;
        private string pText113;
        private string pText120;
        private string pText121;
        private string pText122;
        private string pText123;

        private string sText30;
        private string sText31;
        private string sText32;
        private string sText33;
        private string sText40;
        private string sText41;
        private string sText42;
        private string sText43;
        private string sText50;
        private string sText51;
        private string sText52;
        private string sText53;
        private string sText60;
        private string sText61;
        private string sText62;
        private string sText63;
        private string sText70;
        private string sText71;
        private string sText72;
        private string sText73;
        private string sText80;
        private string sText81;
        private string sText82;
        private string sText83;
        private string sText90;
        private string sText91;
        private string sText92;
        private string sText93;
        private string sText100;
        private string sText101;
        private string sText102;
        private string sText103;
        private string sText110;
        private string sText111;
        private string sText112;
        private string sText113;
        private string sText120;
        private string sText121;
        private string sText122;
        private string sText123;
        
        /// <summary>
        /// Names of every X-coordinate box, the ones ending in 0 or 2, forty in all. Validation
        /// looks a box's Name up here to choose the range: -10 to 120 for names in this list and 0
        /// to 120 for all others, which are the Y boxes. A TextBox's Name must match these strings
        /// exactly to get the X range.
        /// </summary>
        private readonly string[] columnXNames = new[] 
            {"PText30","PText40","PText50","PText60","PText70","PText80","PText90","PText100","PText110","PText120","PText32","PText42","PText52",
        "PText62","PText72","PText82","PText92","PText102","PText112","PText122","SText30","SText40","SText50","SText60","SText70","SText80","SText90","SText100",
        "SText110","SText120","SText32","SText42","SText52","SText62","SText72","SText82","SText92","SText102","SText112","SText122"};


        #endregion DataMembers

        /// <summary>
        /// Source configuration; this class only reads from it, when loading.
        /// </summary>
        private static GsiAudConfiguration Config => AppSupport.Instance.Config;

        /// <summary>
        /// Working configuration that every setter writes to. Loading assigns new lists here, built
        /// from copies of Config's points.
        /// </summary>
        private static GsiAudConfiguration ActiveConfig => AppSupport.Instance.ActiveConfig;

        public ListBoxItem SelectedListBoxItem
        {
            get => selectedListBoxItem;
            set
            {
                // A null value, such as when nothing is selected, is ignored, so the previous item
                // and the flag stay unchanged.
                if (value == null) return;

                selectedListBoxItem = value;
                // Only items named Yes or No change the flag; any other item is stored but has no
                // further effect.
                switch (value.Name)
                {
                    case "Yes": SetDisplayNormCurves(true); break;
                    case "No": SetDisplayNormCurves(false); break;
                }
            }
        }

        /// <summary>
        /// Updates the shared flag and mirrors it into ActiveConfig only when it changes. It then
        /// always refreshes IsYes and IsNo, so the two bound choices stay opposite even when the
        /// value was already set, as when Initialize applies the loaded value.
        /// </summary>
        private void SetDisplayNormCurves(bool val)
        {
            if (Set(ref isDisplayNormCurves, val))
            {
                // Written only on a real change, so reapplying the current value leaves
                // ActiveConfig untouched.
                ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.DisplayNormCurves = val;
            }

            // Both derived flags come from isDisplayNormCurves; for example, false gives IsYes
            // false and IsNo true.
            IsYes = isDisplayNormCurves;
            IsNo = !isDisplayNormCurves;
        }

        #region onClickSet YN NormCurves

        /// <summary>
        /// Gets or sets the is yes.
        /// </summary>
        /// <value>The is yes.</value>
        public bool IsYes
        {
            get { return isYes; }
            // Set raises PropertyChanged for IsYes, so the bound Yes choice redraws.
            set { Set(ref isYes, value); }
        }

        /// <summary>
        /// These three fields are static, so all instances of this view model share one flag state.
        /// Static initializers run in textual order, so isYes reads isDisplayNormCurves while it
        /// still holds its default false. isYes therefore starts false and isNo starts true until
        /// SetDisplayNormCurves runs in the constructor.
        /// </summary>
        private static bool isYes = isDisplayNormCurves;
        private static bool isDisplayNormCurves;

        /// <summary>
        /// Gets or sets the is no.
        /// </summary>
        /// <value>The is no.</value>
        public bool IsNo
        {
            get { return isNo; }
            set { Set(ref isNo, value); }
        }

        private static bool isNo = !isDisplayNormCurves;

        #endregion

        #region Phoneme NormCurves DataFields

        /// <summary>
        /// PText30 is point 0's X on PhoneMultiCurve. Every text property below has the same shape:
        /// Set stores the text and, only if it changed, SetNormCurveXY parses it into the list
        /// ActiveConfig holds at that moment. Example: PText72 writes PhoneSingleCurve[4].X, and
        /// PText121 writes PhoneMultiCurve[9].Y.
        /// </summary>
        public string PText30
        {
            get { return pText30; }
            set
            {
                if (Set(ref pText30, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 0, 'X', value);
            }
        }

        public string PText31
        {
            get { return pText31; }
            set
            {
                // Y of the same point; empty or unparsable text writes -1 instead of a number.
                if (Set(ref pText31, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 0, 'Y', value);
            }
        }

        public string PText32
        {
            get { return pText32; }
            set
            {
                if (Set(ref pText32, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 0, 'X', value);
            }
        }

        public string PText33
        {
            get { return pText33; }
            set
            {
                if (Set(ref pText33, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 0, 'Y', value);
            }
        }

        /// <summary>
        /// Scratch value for SetNormCurveXY, overwritten on every call.
        /// </summary>
        private double iResult;

        /// <summary>
        /// Parses one coordinate text and stores it at Curve[index]. On success the number is
        /// rounded to four decimals, for example "12.345678" becomes 12.3457. On failure, including
        /// the empty string from ClearNormCurveData, Y becomes -1 and X becomes -11. Both values
        /// lie just outside the typed ranges (0 to 120 for Y, -10 to 120 for X), so
        /// InitializeViewModel's range check will not show them in a box.
        /// </summary>
        private void SetNormCurveXY(List<XYDataListXYData> Curve, int index, char pt, string value)
        {
            try
            {
                if (pt == 'Y')
                {
                    // This start value is replaced by TryParse, which sets its out value to 0 on
                    // failure; the value actually stored on failure comes from the else branch.
                    iResult = -1.0;

                    // double.TryParse uses the current culture and accepts decimals. Values loaded
                    // from the configuration, such as 12.5, therefore pass here even though
                    // keyboard input only allows whole numbers.
                    if (double.TryParse(value, out iResult))
                    {
                        iResult = Math.Round(iResult, 4);
                        // On this path an index past the end of the list is skipped without
                        // writing.
                        if (index < Curve.Count) Curve[index].Y = iResult;
                    }
                    else
                    {
                        // -1 marks a Y value that could not be read.
                        Curve[index].Y = -1;
                    }
                }
                else
                {
                    iResult = -11.0;

                    if (double.TryParse(value, out iResult))
                    {
                        iResult = Math.Round(iResult, 4);
                        if (index < Curve.Count) Curve[index].X = iResult;
                    }
                    else
                    {
                        // -11 marks an X value that could not be read; -10 is still a valid X.
                        Curve[index].X = -11;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Row 4 maps to point index 1; each further row adds one to the index.
        /// </summary>
        public string PText40
        {
            get { return pText40; }
            set
            {
                if (Set(ref pText40, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 1, 'X', value);
            }
        }

        public string PText41
        {
            get { return pText41; }
            set
            {
                if (Set(ref pText41, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 1, 'Y', value);
            }
        }

        public string PText42
        {
            get { return pText42; }
            set
            {
                if (Set(ref pText42, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 1, 'X', value);
            }
        }

        public string PText43
        {
            get { return pText43; }
            set
            {
                if (Set(ref pText43, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 1, 'Y', value);
            }
        }


        public string PText50
        {
            get { return pText50; }
            set
            {
                if (Set(ref pText50, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 2, 'X', value);
            }
        }

        public string PText51
        {
            get { return pText51; }
            set
            {
                if (Set(ref pText51, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 2, 'Y', value);
            }
        }

        public string PText52
        {
            get { return pText52; }
            set
            {
                if (Set(ref pText52, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 2, 'X', value);
            }
        }

        public string PText53
        {
            get { return pText53; }
            set
            {
                if (Set(ref pText53, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 2, 'Y', value);
            }
        }

        public string PText60
        {
            get { return pText60; }
            set
            {
                if (Set(ref pText60, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 3, 'X', value);
            }
        }

        public string PText61
        {
            get { return pText61; }
            set
            {
                if (Set(ref pText61, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 3, 'Y', value);
            }
        }

        public string PText62
        {
            get { return pText62; }
            set
            {
                if (Set(ref pText62, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 3, 'X', value);
            }
        }

        public string PText63
        {
            get { return pText63; }
            set
            {
                if (Set(ref pText63, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 3, 'Y', value);
            }
        }

        public string PText70
        {
            get { return pText70; }
            set
            {
                if (Set(ref pText70, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 4, 'X', value);
            }
        }

        public string PText71
        {
            get { return pText71; }
            set
            {
                if (Set(ref pText71, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 4, 'Y', value);
            }
        }

        public string PText72
        {
            get { return pText72; }
            set
            {
                if (Set(ref pText72, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 4, 'X', value);
            }
        }

        public string PText73
        {
            get { return pText73; }
            set
            {
                if (Set(ref pText73, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 4, 'Y', value);
            }
        }

        public string PText80
        {
            get { return pText80; }
            set
            {
                if (Set(ref pText80, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 5, 'X', value);
            }
        }

        public string PText81
        {
            get { return pText81; }
            set
            {
                if (Set(ref pText81, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 5, 'Y', value);
            }
        }

        public string PText82
        {
            get { return pText82; }
            set
            {
                if (Set(ref pText82, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 5, 'X', value);
            }
        }

        public string PText83
        {
            get { return pText83; }
            set
            {
                if (Set(ref pText83, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 5, 'Y', value);
            }
        }

        /// <summary>
        /// Row 9 maps to index 6 of PhoneMultiCurve for X; the spacing inside Set's argument list
        /// changes nothing.
        /// </summary>
        public string PText90
        {
            get { return pText90; }
            set
            {
                if (Set(ref pText90 , value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 6, 'X', value);
            }
        }

        public string PText91
        {
            get { return pText91; }
            set
            {
                if (Set(ref pText91, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 6, 'Y', value);
            }
        }

        public string PText92
        {
            get { return pText92; }
            set
            {
                if (Set(ref pText92, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 6, 'X', value);
            }
        }

        public string PText93
        {
            get { return pText93; }
            set
            {
                if (Set(ref pText93, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 6, 'Y', value);
            }
        }

        public string PText100
        {
            get { return pText100; }
            set
            {
                if (Set(ref pText100, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 7, 'X', value);
            }
        }

        public string PText101
        {
            get { return pText101; }
            set
            {
                if (Set(ref pText101, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 7, 'Y', value);
            }
        }

        public string PText102
        {
            get { return pText102; }
            set
            {
                if (Set(ref pText102, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 7, 'X', value);
            }
        }

        public string PText103
        {
            get { return pText103; }
            set
            {
                if (Set(ref pText103, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 7, 'Y', value);
            }
        }

        public string PText110
        {
            get { return pText110; }
            set
            {
                if (Set(ref pText110, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 8, 'X', value);
            }
        }

        public string PText111
        {
            get { return pText111; }
            set
            {
                if (Set(ref pText111, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 8, 'Y', value);
            }
        }

        public string PText112
        {
            get { return pText112; }
            set
            {
                if (Set(ref pText112, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 8, 'X', value);
            }
        }

        public string PText113
        {
            get { return pText113; }
            set
            {
                if (Set(ref pText113, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 8, 'Y', value);
            }
        }

        /// <summary>
        /// Row 12 is the last row and maps to index 9, the final slot of the ten-entry lists built
        /// by NormCurveDefaults.
        /// </summary>
        public string PText120
        {
            get { return pText120; }
            set
            {
                if (Set(ref pText120, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 9, 'X', value);
            }
        }

        public string PText121
        {
            get { return pText121; }
            set
            {
                if (Set(ref pText121, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve, 9, 'Y', value);
            }
        }

        public string PText122
        {
            get { return pText122; }
            set
            {
                if (Set(ref pText122, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 9, 'X', value);
            }
        }

        /// <summary>
        /// Last phoneme box: point 9's Y on PhoneSingleCurve.
        /// </summary>
        public string PText123
        {
            get { return pText123; }
            set
            {
                if (Set(ref pText123, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve, 9, 'Y', value);
            }
        }

        #endregion Phoneme DataFields

        #region Speech NormCurves DataFields

        /// <summary>
        /// SText properties mirror the PText scheme for the F&amp;F curves. Columns 0 and 1 write
        /// FFMultiCurve X and Y, and columns 2 and 3 write FFSingleCurve X and Y, at index row
        /// minus 3.
        /// </summary>
        public string SText30
        {
            get { return sText30; }
            set
            {
                if (Set(ref sText30, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 0, 'X', value);
            }
        }

        public string SText31
        {
            get { return sText31; }
            set
            {
                if (Set(ref sText31, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 0, 'Y', value);
            }
        }

        public string SText32
        {
            get { return sText32; }
            set
            {
                if (Set(ref sText32, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 0, 'X', value);
            }
        }

        public string SText33
        {
            get { return sText33; }
            set
            {
                if (Set(ref sText33, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 0, 'Y', value);
            }
        }

        public string SText40
        {
            get { return sText40; }
            set
            {
                if (Set(ref sText40, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 1, 'X', value);
            }
        }

        public string SText41
        {
            get { return sText41; }
            set
            {
                if (Set(ref sText41, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 1, 'Y', value);
            }
        }

        public string SText42
        {
            get { return sText42; }
            set
            {
                if (Set(ref sText42, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 1, 'X', value);
            }
        }

        public string SText43
        {
            get { return sText43; }
            set
            {
                if (Set(ref sText43, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 1, 'Y', value);
            }
        }

        /// <summary>
        /// Row 5 maps to index 2, for example SText52 writes FFSingleCurve[2].X.
        /// </summary>
        public string SText50
        {
            get { return sText50; }
            set
            {
                if (Set(ref sText50, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 2, 'X', value);
            }
        }

        public string SText51
        {
            get { return sText51; }
            set
            {
                if (Set(ref sText51, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 2, 'Y', value);
            }
        }

        public string SText52
        {
            get { return sText52; }
            set
            {
                if (Set(ref sText52, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 2, 'X', value);
            }
        }

        public string SText53
        {
            get { return sText53; }
            set
            {
                if (Set(ref sText53, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 2, 'Y', value);
            }
        }

        public string SText60
        {
            get { return sText60; }
            set
            {
                if (Set(ref sText60, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 3, 'X', value);
            }
        }

        public string SText61
        {
            get { return sText61; }
            set
            {
                if (Set(ref sText61, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 3, 'Y', value);
            }
        }

        public string SText62
        {
            get { return sText62; }
            set
            {
                if (Set(ref sText62, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 3, 'X', value);
            }
        }

        public string SText63
        {
            get { return sText63; }
            set
            {
                if (Set(ref sText63, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 3, 'Y', value);
            }
        }

        public string SText70
        {
            get { return sText70; }
            set
            {
                if (Set(ref sText70, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 4, 'X', value);
            }
        }

        public string SText71
        {
            get { return sText71; }
            set
            {
                if (Set(ref sText71, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 4, 'Y', value);
            }
        }

        public string SText72
        {
            get { return sText72; }
            set
            {
                if (Set(ref sText72, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 4, 'X', value);
            }
        }

        public string SText73
        {
            get { return sText73; }
            set
            {
                if (Set(ref sText73, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 4, 'Y', value);
            }
        }

        public string SText80
        {
            get { return sText80; }
            set
            {
                if (Set(ref sText80, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 5, 'X', value);
            }
        }

        public string SText81
        {
            get { return sText81; }
            set
            {
                if (Set(ref sText81, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 5, 'Y', value);
            }
        }

        public string SText82
        {
            get { return sText82; }
            set
            {
                if (Set(ref sText82, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 5, 'X', value);
            }
        }

        public string SText83
        {
            get { return sText83; }
            set
            {
                if (Set(ref sText83, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 5, 'Y', value);
            }
        }

        /// <summary>
        /// Row 9 maps to index 6 of the F&amp;F curves.
        /// </summary>
        public string SText90
        {
            get { return sText90; }
            set
            {
                if (Set(ref sText90, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 6, 'X', value);
            }
        }

        public string SText91
        {
            get { return sText91; }
            set
            {
                if (Set(ref sText91, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 6, 'Y', value);
            }
        }

        public string SText92
        {
            get { return sText92; }
            set
            {
                if (Set(ref sText92, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 6, 'X', value);
            }
        }

        public string SText93
        {
            get { return sText93; }
            set
            {
                if (Set(ref sText93, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 6, 'Y', value);
            }
        }

        public string SText100
        {
            get { return sText100; }
            set
            {
                if (Set(ref sText100, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 7, 'X', value);
            }
        }

        public string SText101
        {
            get { return sText101; }
            set
            {
                if (Set(ref sText101, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 7, 'Y', value);
            }
        }

        public string SText102
        {
            get { return sText102; }
            set
            {
                if (Set(ref sText102, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 7, 'X', value);
            }
        }

        public string SText103
        {
            get { return sText103; }
            set
            {
                if (Set(ref sText103, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 7, 'Y', value);
            }
        }


        public string SText110
        {
            get { return sText110; }
            set
            {
                if (Set(ref sText110, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 8, 'X', value);
            }
        }

        public string SText111
        {
            get { return sText111; }
            set
            {
                if (Set(ref sText111, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 8, 'Y', value);
            }
        }

        public string SText112
        {
            get { return sText112; }
            set
            {
                if (Set(ref sText112, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 8, 'X', value);
            }
        }

        public string SText113
        {
            get { return sText113; }
            set
            {
                if (Set(ref sText113, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 8, 'Y', value);
            }
        }

        public string SText120
        {
            get { return sText120; }
            set
            {
                if (Set(ref sText120, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 9, 'X', value);
            }
        }

        public string SText121
        {
            get { return sText121; }
            set
            {
                if (Set(ref sText121, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve, 9, 'Y', value);
            }
        }

        public string SText122
        {
            get { return sText122; }
            set
            {
                if (Set(ref sText122, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 9, 'X', value);
            }
        }

        /// <summary>
        /// Last F&amp;F box: point 9's Y on FFSingleCurve.
        /// </summary>
        public string SText123
        {
            get { return sText123; }
            set
            {
                if (Set(ref sText123, value))
                    SetNormCurveXY(ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve, 9, 'Y', value);
            }
        }

        #endregion Speech DataFields

        #region TextBxvalidateData

        /// <summary>
        /// Bound from the view; the paste check lives in this command's can-execute delegate.
        /// </summary>
        public ICommand TextboxTextPasted { get; set; }

        public ICommand PreviewTextInputCommand { get; set; }

        private void OnTextboxTextPasted(object e)
        {
        }

        /// <summary>
        /// The parameter must be the TextBox itself, or the cast fails. The check reads the text
        /// already in the box, not the clipboard: X boxes allow -10 to 120 and Y boxes allow 0 to
        /// 120.
        /// </summary>
        private bool OnCanTextboxTextPasted(object sender)
        {
            var textValue = (TextBox)sender;

            return columnXNames.Contains(textValue.Name) ? IsTextAllowed(textValue.Text, -10, 120) : IsTextAllowed(textValue.Text, 0, 120);
        }

        /// <summary>
        /// Accepts a whole number from min to max inclusive, or one of the partial entries -, +, -0
        /// and +0, so a sign can be typed before digits. int.TryParse rejects decimals and empty
        /// text, so "12.5" and "" both return false, while "+7" passes. Example with min -10 and
        /// max 120: "-10" passes, and "-11" and "121" fail.
        /// </summary>
        private static bool IsTextAllowed(string text, int min, int max)
        {
            if (text.Length <= 2 && (text.Equals("-") || text.Equals("+") || text.Equals("-0") || text.Equals("+0"))) return true;

            // Numbers beyond the int range fail to parse and are rejected.
            if (!int.TryParse(text, out int val)) return false;

            var method = val >= min && val <= max;

            return method;
        }

        /// <summary>
        /// Checks the text as it would read after the keystroke, with the typed characters inserted
        /// at the caret. Setting Handled to true stops the input, so the box keeps its old text.
        /// Example: box text "12" with the caret at the end; typing "5" gives "125", which is over
        /// 120 and blocked, while typing "0" gives "120", which is allowed.
        /// </summary>
        private void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            log.Info("OnPreviewTextInput method");

            // If the event source is not a TextBox, s stays null and the input is blocked below.
            var textbox = e.Source as TextBox;
            var s = textbox?.Text;
            s = s?.Insert(textbox.CaretIndex, e.Text);

            // Null or empty prospective text is blocked; this also covers a source that is not a
            // TextBox.
            if (string.IsNullOrEmpty(s))
            {
                e.Handled = true;
                return;
            }
            // X boxes, found by name in columnXNames, take -10 to 120; all other boxes take 0 to
            // 120.
            e.Handled = columnXNames.Contains(textbox.Name) ? !IsTextAllowed(s, -10, 120) : !IsTextAllowed(s, 0, 120);
        }

        #endregion TextBxvalidateData

        /// <summary>
        /// Fills the text properties from Config and rebuilds ActiveConfig's four curve lists. Each
        /// curve is walked in order with iIndex starting at 3, so point n fills the boxes of row
        /// n+3. Setting text through reflection runs the normal setters, which write into the list
        /// ActiveConfig holds at that moment; the copied list assigned after each loop then
        /// replaces it. Points that are missing or out of range set no text, which is why
        /// ClearNormCurveData must run first.
        /// </summary>
        private void InitializeViewModel()
        {
            log.Info("InitializeViewModel method");

            // Assigned directly, bypassing SetDisplayNormCurves, so no PropertyChanged is raised
            // and ActiveConfig is not written; Initialize has already applied the same value.
            isDisplayNormCurves = Config.AudTestProtocol.SpeechSettings.NormCurves.DisplayNormCurves;

            // Fresh ten-slot lists; points found in Config replace slots by position, and unfilled
            // slots keep the empty default objects.
            var phoneMultiCurve = NormCurveDefaults();
            var phoneSingleCurve = NormCurveDefaults();
            var ffMultiCurve = NormCurveDefaults();
            var ffSingleCurve = NormCurveDefaults();

            // phoneme Multi
            var textPropertyName = "PText30";
            var textPropertyName1 = "PText31";
            var myPropInfo = typeof(AudiometryNormValuesViewModel).GetProperty(textPropertyName);
            var myPropInfo1 = typeof(AudiometryNormValuesViewModel).GetProperty(textPropertyName1);
            var xValue = 0;
            var yValue = 0;
            // Row number of the first point's boxes; row 3 is point 0.
            var iIndex = 3;

            foreach (var item in Config.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve)
            {
                // Builds the property name by concatenation: iIndex 3 with digit 0 gives
                // "PText30", and iIndex 12 gives "PText120". A row past 12 names no property, so
                // GetProperty returns null and the ?. calls below skip it.
                textPropertyName = "PText" + iIndex.ToString() + 0;
                textPropertyName1 = "PText" + iIndex.ToString() + 1;
                myPropInfo = typeof(AudiometryNormValuesViewModel).GetProperty(textPropertyName);
                myPropInfo1 = typeof(AudiometryNormValuesViewModel).GetProperty(textPropertyName1);
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // neighbour. So 120.5 becomes 120 and is shown, while 120.6 becomes 121 and is
                // not. A value outside the int range throws OverflowException out of this method.
                xValue = Convert.ToInt32(item.X);
                yValue = Convert.ToInt32(item.Y);

                // Only X from -10 to 120 and Y from 0 to 120, after rounding, reach the boxes. The
                // markers -11 and -1 fail this test, so those boxes stay blank after the clear
                // step.
                if (xValue > -11 && xValue < 121) myPropInfo?.SetValue(this, item.X.ToString());
                if (yValue > -1 && yValue < 121) myPropInfo1?.SetValue(this, item.Y.ToString());

                // Position of the point in Config's list, used to put its copy in the same slot.
                var i = Config.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve.IndexOf(item);

                // The new list holds copies of Config's points, so later edits through the
                // setters, and the clear step of a later reload, leave Config's objects alone.
                // Config's list must have at most ten points: an eleventh gives i of 10, and the
                // indexer throws ArgumentOutOfRangeException. Slots with no matching point keep the
                // empty default objects.
                phoneMultiCurve[i] = new XYDataListXYData { X = item.X, Y = item.Y };

                iIndex++;
            }

            // phoneme Norm
            ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneMultiCurve = phoneMultiCurve;

            iIndex = 3;

            foreach (var item in Config.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve)
            {
                // Columns 2 and 3 of the same rows hold the single curve's X and Y.
                textPropertyName = "PText" + iIndex.ToString() + 2;
                textPropertyName1 = "PText" + iIndex.ToString() + 3;
                myPropInfo = typeof(AudiometryNormValuesViewModel).GetProperty(textPropertyName);
                myPropInfo1 = typeof(AudiometryNormValuesViewModel).GetProperty(textPropertyName1);
                xValue = Convert.ToInt32(item.X);
                yValue = Convert.ToInt32(item.Y);

                if (xValue > -11 && xValue < 121) myPropInfo?.SetValue(this, item.X.ToString());
                if (yValue > -1 && yValue < 121) myPropInfo1?.SetValue(this, item.Y.ToString());

                var i = Config.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve.IndexOf(item);

                phoneSingleCurve[i] = new XYDataListXYData { X = item.X, Y = item.Y };

                iIndex++;
            }

            ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PhoneSingleCurve = phoneSingleCurve;

            // F&F Multi
            iIndex = 3;

            foreach (var item in Config.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve)
            {
                // Same walk for the F&F multi curve, using the SText boxes in columns 0 and 1.
                textPropertyName = "SText" + iIndex.ToString() + 0;
                textPropertyName1 = "SText" + iIndex.ToString() + 1;
                myPropInfo = typeof(AudiometryNormValuesViewModel).GetProperty(textPropertyName);
                myPropInfo1 = typeof(AudiometryNormValuesViewModel).GetProperty(textPropertyName1);
                xValue = Convert.ToInt32(item.X);
                yValue = Convert.ToInt32(item.Y);

                if (xValue > -11 && xValue < 121) myPropInfo?.SetValue(this, item.X.ToString());
                if (yValue > -1 && yValue < 121) myPropInfo1?.SetValue(this, item.Y.ToString());

                var i = Config.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve.IndexOf(item);

                ffMultiCurve[i] = new XYDataListXYData { X = item.X, Y = item.Y };

                iIndex++;
            }

            // F&F Multi Norm
            ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFMultiCurve = ffMultiCurve;

            // F&F Single
            iIndex = 3;

            foreach (var item in Config.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve)
            {
                // The F&F single curve uses SText columns 2 and 3.
                textPropertyName = "SText" + iIndex.ToString() + 2;
                textPropertyName1 = "SText" + iIndex.ToString() + 3;
                myPropInfo = typeof(AudiometryNormValuesViewModel).GetProperty(textPropertyName);
                myPropInfo1 = typeof(AudiometryNormValuesViewModel).GetProperty(textPropertyName1);
                xValue = Convert.ToInt32(item.X);
                yValue = Convert.ToInt32(item.Y);

                if (xValue > -11 && xValue < 121) myPropInfo?.SetValue(this, item.X.ToString());
                if (yValue > -1 && yValue < 121) myPropInfo1?.SetValue(this, item.Y.ToString());

                var i = Config.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve.IndexOf(item);

                ffSingleCurve[i] = new XYDataListXYData { X = item.X, Y = item.Y };

                iIndex++;
            }

            // From here on, all four ActiveConfig lists are the new ten-slot copies, and later
            // typing in the boxes edits them.
            ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve = ffSingleCurve;

            // Not Dirty
            AppSupport.Instance.IsDirty = false;
        }

        /// <summary>
        /// Builds a list of exactly ten new points, one per textbox row 3 to 12. Each call creates
        /// new objects, so the four curves never share point instances.
        /// </summary>
        private List<XYDataListXYData> NormCurveDefaults()
        {
            return new List<XYDataListXYData>
            {
                new XYDataListXYData(),
                new XYDataListXYData(),
                new XYDataListXYData(),
                new XYDataListXYData(),
                new XYDataListXYData(),
                new XYDataListXYData(),
                new XYDataListXYData(),
                new XYDataListXYData(),
                new XYDataListXYData(),
                new XYDataListXYData()
            };
        }

        /// <summary>
        /// Handler for ReloadConfigMessage; the message content is unused, and the full load
        /// sequence reruns.
        /// </summary>
        private void ReloadConfig(ReloadConfigMessage obj)
        {
            Initialize();
        }

        /// <summary>
        /// Called when initializing.
        /// </summary>
        private void Initialize()
        {
            log.Info("Initialize method");

            // Applied first, so ActiveConfig's flag and IsYes/IsNo match the loaded value before
            // the curves are rebuilt.
            SetDisplayNormCurves(Config.AudTestProtocol.SpeechSettings.NormCurves.DisplayNormCurves);

            // Each blank runs a setter that writes -11 or -1 into ActiveConfig's current lists.
            // InitializeViewModel then replaces those lists, so the markers never reach the new
            // ones.
            ClearNormCurveData();

            InitializeViewModel();
        }

        /// <summary>
        /// Sets all eighty text properties to the empty string: rows 3 to 12 and columns 0 to 3,
        /// for both PText and SText. Names are built as "PText" + 3 + 0 = "PText30" up to "PText" +
        /// 12 + 3 = "PText123", and each one exists as a property. Only boxes whose text actually
        /// changes run SetNormCurveXY, because Set skips equal values.
        /// </summary>
        private void ClearNormCurveData()
        {
            var pTextPropertyName = "PText30";
            var sTextPropertyName = "SText30";
            var PropInfo = typeof(AudiometryNormValuesViewModel).GetProperty(pTextPropertyName);
            var sPropInfo = typeof(AudiometryNormValuesViewModel).GetProperty(pTextPropertyName);

            for (var index = 3; index < 13; index++)
            {
                for (var i = 0; i < 4; i++)
                {
                    pTextPropertyName = "PText" + index + i;
                    sTextPropertyName = "SText" + index + i;
                    PropInfo = typeof(AudiometryNormValuesViewModel).GetProperty(pTextPropertyName);
                    sPropInfo = typeof(AudiometryNormValuesViewModel).GetProperty(sTextPropertyName);

                    PropInfo?.SetValue(this, string.Empty);

                    sPropInfo?.SetValue(this, string.Empty);
                }
            }
        }
    }
}
