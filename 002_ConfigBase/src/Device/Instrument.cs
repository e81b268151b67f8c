/*
 * Holds an instrument's user list, login policy, date and time format, symbol set and serial
 * number. The XmlDocument constructor deserializes a GsiAudConfiguration from the document's XML,
 * copies its users, login policy and display settings into fields, and then reads the serial
 * number from serial.xml on the device's SD card. Properties then expose these values for reading
 * and changing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ConfigBase.Logging;
using ICSCommon = ZALNERO.Common.XmlTools.XmlHelper;
using NLog;
using ShelbyConfigData;

namespace ConfigBase.Device
{
    public sealed class Instrument
    {
        /// <summary>
        /// Starts empty in both constructors; the XML constructor then replaces it with the
        /// configuration's own user list.
        /// </summary>
        private List<UserType> users;
        /// <summary>
        /// Stays empty unless serial.xml is found and read.
        /// </summary>
        private string serialNr = "";
        private bool requireLogin;
        private bool requirePassword;
        private DateFormatType dateFormat;
        private bool isTimeFormat24Hour;
        private static readonly Logger Log = GsiLogger.Instance.GetLogger(typeof(Instrument));
        /// <summary>
        /// Keeps this default, because neither constructor sets it; only the SymbolSet setter
        /// changes it.
        /// </summary>
        private string symbolset = "USA";
        private const string SerialNrPath = @"\sd\User\";

        public Instrument()
        {
            users = new List<UserType>();
            Log.Info("Loaded");
        }

        public Instrument(XmlDocument xmlDoc)
        {
            // Both flags start false, so a null document or an unrecognised login policy leaves
            // login off.
            RequireLoginID = false;
            RequirePassword = false;

            // With no document, the serial number is not loaded and the date and time formats keep
            // their defaults.
            if (xmlDoc == null)
            {
                this.users = new List<UserType>();
                return;
            }

            GsiAudConfiguration config;
            GsiAudConfiguration.Deserialize(xmlDoc.OuterXml, out config);

            this.users = new List<UserType>();
            this.users = config.Security.Users;

            // LoginIdAndPassword sets both flags and LoginIdOnly sets only RequireLoginID.
            if (config.Security.LoginPolicy == LoginPolicyEnum.LoginIdAndPassword)
            {
                RequireLoginID = true;
                RequirePassword = true;
            }
            else if (config.Security.LoginPolicy == LoginPolicyEnum.LoginIdOnly)
            {
                RequireLoginID = true;
            }

            DateFormat = config.DeviceSettings.DateFormat;
            this.isTimeFormat24Hour = config.DeviceSettings.Is24HourTime;
            // Runs last and only on the XML path, so a failed serial read still leaves the rest of
            // the configuration loaded.
            LoadSerialNumber();
        }

        public void ClearAllPasswords()
        {
        }


        public string SerialNumber
        {
            get { return serialNr; }
        }

        public IList<UserType> UserList
        {
            get
            {
                return users;
            }
            set
            {
                // Clears the existing list in place and refills it, so the field keeps the same
                // list object.
                users.Clear();
                users.AddRange(value);
            }
        }

        public bool RequireLoginID
        {
            get { return requireLogin; }
            set { requireLogin = value; }
        }

        public bool RequirePassword
        {
            get { return requirePassword; }
            set { requirePassword = value; }
        }

        public bool TimeFormat24
        {
            get
            {
                return this.isTimeFormat24Hour;
            }
            set
            {
                this.isTimeFormat24Hour = value;
            }
        }

        public DateFormatType DateFormat
        {
            get
            {
                return dateFormat;
            }
            set
            {
                dateFormat = value;
            }
        }

        public string SymbolSet
        {
            get
            {
                return symbolset;
            }
            set
            {
                symbolset = value;
            }
        }

        private void LoadSerialNumber()
        {
            Log.Info("LoadSerialNumber method");

            try
            {
                // A missing file is logged but not thrown, so SerialNumber returns an empty
                // string.
                if (!System.IO.File.Exists(@"\sd\User\" + "serial.xml"))
                {
                    Log.Error("Serial number file does not exist.");
                    return;
                }

                // Open the file    
                XmlDocument xmlDoc = ICSCommon.Load(@"\sd\User\" + "serial.xml");
                XmlElement rootNode = xmlDoc.DocumentElement;
                // Takes the text of the SerialNumber element under the document's root element.
                serialNr = ICSCommon.SelectSingleNode(rootNode, "SerialNumber").InnerText;
            }
            catch (Exception ex)
            {
                // Any load or parse failure is only logged, and serialNr keeps its earlier value.
                Log.Error("LoadSerialNumber failed in Instrument class, Error: " + ex.Message);
            }
        }

    }   // end Instrument


}
