/*
 * Checks PatientDemographicsXml conversion between a PatientDemographics entity and an XElement.
 * Every field, the entity id included, survives conversion to XML, a reparse of its text and
 * conversion back. An element with no attributes reads as an entity with a fresh id and empty,
 * default or null values. Converting a null entity gives null.
 */
using System;
using System.Xml.Linq;
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Domain.ModelEntities;
using ValbeLia.ObdeVo.Domain.ModelProperties;
using ValbeLia.ObdeVo.Repositories;
using Xunit;

namespace Tests.ObdeVo
{
    public class PatientDemographicsXmlTests
    {
        [Fact]
        public void DemographicsRoundTripThroughXml()
        {
            var patient = new PatientDemographics
            {
                FirstName = new ShortText("Anna"),
                LastName = new ShortText("Ågren"),
                Identifier = new ShortText("P-17"),
                Gender = Gender.Female,
                Birthdate = new DateTime(1980, 1, 2),
                Address1 = "Main Street 1",
                Address2 = "Flat 2",
                City = "Springfield",
                State = "IL",
                ZipCode = "62701",
                Country = "USA",
                PhoneNumber = "555-0100",
                Email = "anna@example.org",
            };

            // Reparsing the text means the read side works on serialized XML, not on the element
            // object just built.
            var xml = XElement.Parse(PatientDemographicsXml.Convert(patient).ToString());
            var read = PatientDemographicsXml.Convert<PatientDemographics>(xml);

            Assert.Equal(patient.EntityId, read.EntityId);
            Assert.Equal(patient.FirstName, read.FirstName);
            Assert.Equal(patient.LastName, read.LastName);
            Assert.Equal(patient.Identifier, read.Identifier);
            // Gender values are compared by reference, so reading must return the shared Female
            // instance.
            Assert.Same(Gender.Female, read.Gender);
            Assert.Equal(patient.Birthdate, read.Birthdate);
            Assert.Equal(
                new[] { "Main Street 1", "Flat 2", "Springfield", "IL", "62701", "USA", "555-0100", "anna@example.org" },
                new[] { read.Address1, read.Address2, read.City, read.State, read.ZipCode, read.Country, read.PhoneNumber, read.Email });
        }

        [Fact]
        public void MissingAttributesReadAsEmpty()
        {
            // An element with a name but no attributes.
            var read = PatientDemographicsXml.Convert<PatientDemographics>(new XElement("PatientDemographics"));

            // A fresh, non-empty id is made when none is stored.
            Assert.NotEqual(Guid.Empty, read.EntityId);
            Assert.Equal("", read.FirstName.ToString());
            Assert.Equal("", read.Identifier.ToString());
            Assert.Same(Gender.DefaultValue, read.Gender);
            // Birthdate and plain string fields such as Email read as null, while the ShortText
            // fields read as empty text.
            Assert.Null(read.Birthdate);
            Assert.Null(read.Email);
            Assert.Null(PatientDemographicsXml.Convert((IPatientDemographics)null));
        }
    }
}
