/*
 * Settings serialized as JSON into the settings file. The stored connection string has its user
 * and password stripped; those live in the credential store.
 */
namespace telbezo.besa.Model
{
    public class TelbezoBesaSettings
    {
        public string td45ConnectionString { get; set; }
        public string BesaWebService { get; set; }
        public string BesaUser { get; set; }
        public string InstitutionId { get; set; }
        public string InstitutionName { get; set; }

        public string ResidentIdPrefix { get; set; }
        /// <summary>
        /// wird wieder verwendet!
        /// </summary>
        public string ResidentIdSource { get; set; }

        public bool IsPartnerUpdateEnabled { get; set; }

        public bool IsCareReasonDiffVisible { get; set; }

        /// <summary>
        /// Defaults to true, so a file without this entry enables the import.
        /// </summary>
        public bool IsPatientImportEnabled { get; set; } = true;
    }
}
