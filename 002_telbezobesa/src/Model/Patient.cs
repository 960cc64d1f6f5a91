/*
 * Resident data that PatientImportStrategy maps field by field into the BESA resident import.
 */
using System;

namespace telbezo.besa.Model
{
    public class Patient
    {
        /// <summary>
        /// Used as the residentId of each partner sent, while the resident itself is sent with the
        /// id from the data interface provider.
        /// </summary>
        public string ResidentID { get; set; }
        public string Lastname { get; set; }
        public string Firstname { get; set; }
        public string NumAVS { get; set; }
        /// <summary>
        /// BirthDate goes out as yyyy-MM-dd, EntryDate and ExitDate as yyyy-MM-dd HH:mm, and a null
        /// ExitDate as an empty string.
        /// </summary>
        public DateTime BirthDate { get; set; }
        public string Gender { get; set; }
        public string StayPeriodId { get; set; }
        public int StayType { get; set; }
        public DateTime EntryDate { get; set; }
        public DateTime? ExitDate { get; set; }
        public string Politeness { get; set; }
        public string Street { get; set; }
        public string Postcode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PhoneNumber { get; set; }
        public string BirthPlace { get; set; }
        public string CityOfOrigin { get; set; }
        public string StateOfOrigin { get; set; }
        public string CountryOrigin { get; set; }
        public string Nationality { get; set; }
        public int? MaritalStatus { get; set; }
        public int? Religion { get; set; }
        public string Profession { get; set; }
        public int? ComingFrom { get; set; }
        public int? Destination { get; set; }
        public string Unit { get; set; }
        public string Room { get; set; }
        public int? LifeStyle { get; set; }
        public string MotherTongue { get; set; }
        /// <summary>
        /// Null or empty skips the partner import entirely.
        /// </summary>
        public Partner[] Partners { get; set; }
    }
}
