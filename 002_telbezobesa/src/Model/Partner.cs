/*
 * One contact person of a patient, read from Patient.Partners and mapped into the BESA partner
 * import.
 */
using System;

namespace telbezo.besa.Model
{
    public class Partner
    {
        public string PartnerID { get; set; }
        public int RelationType { get; set; }
        public string Name { get; set; }
        public string Firstname { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// Only RelationStart is sent, formatted as yyyy-MM-dd. The partner import sends
        /// RelationEnd and the three insurance fields as empty strings, whatever they hold here.
        /// </summary>
        public DateTime RelationStart { get; set; }
        public DateTime? RelationEnd { get; set; }

        public string Street { get; set; }
        public string Postcode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string ProfessionalPhone { get; set; }
        public string MobilePhone { get; set; }
        public string PrivatePhone { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }

        public string Comment { get; set; }

        public string InsuranceType { get; set; }
        public string InsuranceNumber { get; set; }
        public string InsuranceCardNumber { get; set; }
        public string Relationship { get; set; }
    }
}
