using System;
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Domain.ModelProperties;

namespace ValbeLia.ObdeVo.Domain.ModelEntities
{
    /// <summary>
    /// The demographic data of a patient, known by its entity id.
    /// </summary>
    public class PatientDemographics : IPatientDemographics
    {
        public PatientDemographics()
        {
            EntityId = Guid.NewGuid();
        }

        /// <summary>
        /// Set by the repositories when a stored patient is read.
        /// </summary>
        public Guid EntityId { get; internal set; }

        public ShortText FirstName { get; set; }

        public ShortText LastName { get; set; }

        public ShortText Identifier { get; set; }

        public Gender Gender { get; set; }

        public DateTime? Birthdate { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string ZipCode { get; set; }

        public string Country { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }
    }
}
