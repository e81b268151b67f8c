/*
 * Maps patient demographics to and from one XML element, with one attribute per field and the
 * attribute names taken from the public moniker fields. The two-argument Convert overloads do the
 * work in each direction by filling an object or element that already exists. The one-argument
 * overloads create a new PatientDemographics-derived object or a new element named
 * PatientDemographics, then hand it to those overloads. Text is read through XmlUtil.ToString,
 * gender and birthdate through its typed readers, and gender is written back as a moniker from
 * MonikerUtil.
 */
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Domain.ModelEntities;
using ValbeLia.ObdeVo.Util;
using ValbeLia.ObdeVo.Xml;
using System;
using System.Xml.Linq;

namespace ValbeLia.ObdeVo.Repositories
{
    public class PatientDemographicsXml
    {
        /// <summary>
        /// Copies the attributes of from onto to and returns to; if either argument is null, to
        /// comes back unchanged. Every field is overwritten, and XElement.Attribute returns null
        /// for an absent attribute, so missing attributes are assigned whatever XmlUtil yields for
        /// null.
        /// </summary>
        public static T Convert<T>(T to, XElement from)
            where T : class, IPatientDemographics
        {
            if (to == null || from == null)
            {
                return to;
            }
            // EntityId is assigned only when to is a PatientDemographics; the cast goes through
            // object so the compiler accepts converting the type parameter to that class.
            if (to is PatientDemographics)
            {
                var value = XmlUtil.ToString(from.Attribute(ENTITY_ID_MONIKER));
                var patientEntity = (PatientDemographics)(object)to;
                // When XmlUtil yields null the existing id stays; a malformed value makes the Guid
                // constructor throw FormatException.
                if(value != null)
                    patientEntity.EntityId = new Guid(value);
            }
            to.FirstName = new Domain.ModelProperties.ShortText(
                XmlUtil.ToString(from.Attribute(FIRST_NAME_MONIKER)));
            to.LastName = new Domain.ModelProperties.ShortText(
                XmlUtil.ToString(from.Attribute(LAST_NAME_MONIKER)));
            to.Gender = XmlUtil.ToGender(from.Attribute(GENDER_MONIKER));
            to.Birthdate = XmlUtil.ToDateTime(from.Attribute(BIRTHDATE_MONIKER));
            to.Identifier = new Domain.ModelProperties.ShortText(
                XmlUtil.ToString(from.Attribute(ID_MONIKER)));
            to.Address1 = XmlUtil.ToString(from.Attribute(ADDRESS1_MONIKER));
            to.Address2 = XmlUtil.ToString(from.Attribute(ADDRESS2_MONIKER));
            to.City = XmlUtil.ToString(from.Attribute(CITY_MONIKER));
            to.State = XmlUtil.ToString(from.Attribute(STATE_MONIKER));
            to.ZipCode = XmlUtil.ToString(from.Attribute(ZIPCODE_MONIKER));
            to.Country = XmlUtil.ToString(from.Attribute(COUNTRY_MONIKER));
            to.PhoneNumber = XmlUtil.ToString(from.Attribute(PHONENUMBER_MONIKER));
            to.Email = XmlUtil.ToString(from.Attribute(EMAIL_MONIKER));

            return to;
        }

        /// <summary>
        /// Writes each field of from as an attribute on to and returns to; a null on either side
        /// returns to untouched. SetAttributeValue replaces an attribute with the same name and
        /// removes it when the value is null, so null fields leave no attribute.
        /// </summary>
        public static XElement Convert(XElement to, IPatientDemographics from)
        {
            if (to == null || from == null)
            {
                return to;
            }

            to.SetAttributeValue(ENTITY_ID_MONIKER, from.EntityId);
            to.SetAttributeValue(FIRST_NAME_MONIKER, from.FirstName);
            to.SetAttributeValue(LAST_NAME_MONIKER, from.LastName);
            // Gender is stored as its moniker, which XmlUtil.ToGender reads back when parsing.
            to.SetAttributeValue(GENDER_MONIKER, MonikerUtil.ToMoniker(from.Gender));
            to.SetAttributeValue(BIRTHDATE_MONIKER, from.Birthdate);
            to.SetAttributeValue(ID_MONIKER, from.Identifier);
            to.SetAttributeValue(ADDRESS1_MONIKER, from.Address1);
            to.SetAttributeValue(ADDRESS2_MONIKER, from.Address2);
            to.SetAttributeValue(CITY_MONIKER, from.City);
            to.SetAttributeValue(STATE_MONIKER, from.State);
            to.SetAttributeValue(ZIPCODE_MONIKER, from.ZipCode);
            to.SetAttributeValue(COUNTRY_MONIKER, from.Country);
            to.SetAttributeValue(PHONENUMBER_MONIKER, from.PhoneNumber);
            to.SetAttributeValue(EMAIL_MONIKER, from.Email);

            return to;
        }

        /// <summary>
        /// A null source gives null rather than an empty element.
        /// </summary>
        public static XElement Convert(IPatientDemographics from)
        {
            return from == null 
                ? null 
                : Convert(new XElement(ELEMENT_MONIKER), from);
        }

        /// <summary>
        /// The new() constraint lets this create a blank T to fill; because T derives from
        /// PatientDemographics, EntityId is read as well.
        /// </summary>
        public static T Convert<T>(XElement from)
            where T : PatientDemographics, new()
        {
            return Convert(new T(), from);
        }

        /// <summary>
        /// Used only when a new element is created; parsing never checks the element's name.
        /// </summary>
        private const string ELEMENT_MONIKER = "PatientDemographics";

        /// <summary>
        /// Both directions use these attribute names, so renaming one stops XML written under the
        /// old name from being read.
        /// </summary>
        public static readonly String FIRST_NAME_MONIKER = "FirstName";
        public static readonly String LAST_NAME_MONIKER = "LastName";
        public static readonly String GENDER_MONIKER = "Gender";
        public static readonly String BIRTHDATE_MONIKER = "Birthdate";
        public static readonly String ID_MONIKER = "Id";
        public static readonly String ENTITY_ID_MONIKER = "EntityId";
        public static readonly String ADDRESS1_MONIKER = "Address1";
        public static readonly String ADDRESS2_MONIKER = "Address2";
        public static readonly String CITY_MONIKER = "City";
        public static readonly String STATE_MONIKER = "State";
        public static readonly String ZIPCODE_MONIKER = "ZipCode";
        public static readonly String COUNTRY_MONIKER = "Country";
        public static readonly String PHONENUMBER_MONIKER = "PhoneNumber";
        public static readonly String EMAIL_MONIKER = "Email";
    }
}
