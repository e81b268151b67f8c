using System;
using ValbeLia.ObdeVo.Domain.ModelProperties;

namespace ValbeLia.ObdeVo.Domain.Model
{
    /// <summary>
    /// The demographic data of a patient.
    /// </summary>
    public interface IPatientDemographics
    {
        Guid EntityId { get; }

        ShortText FirstName { get; set; }

        ShortText LastName { get; set; }

        ShortText Identifier { get; set; }

        Gender Gender { get; set; }

        /// <summary>
        /// Null when the birthdate is not known.
        /// </summary>
        DateTime? Birthdate { get; set; }

        string Address1 { get; set; }

        string Address2 { get; set; }

        string City { get; set; }

        string State { get; set; }

        string ZipCode { get; set; }

        string Country { get; set; }

        string PhoneNumber { get; set; }

        string Email { get; set; }
    }
}
