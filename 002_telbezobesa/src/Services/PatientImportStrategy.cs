/*
 * Sends one senior's master data and contact persons to the BESA import web service. Import reads
 * the settings and the patient, requires a ResidentId from the data interface provider, builds the
 * resident object and calls importResident, turning known SOAP fault messages into error codes. It
 * then imports each partner and stamps the exchange time only if everything succeeded. IsChanged
 * compares that stamp with the patient's last change and IsSuspended checks a suspend date, so
 * callers can decide whether to run Import at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using telbezo.besa.BesaImport;
using telbezo.besa.Model;
using System.Web.Services.Protocols;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace telbezo.besa.Services
{
    public class PatientImportStrategy : IPatientImportStrategy
    {
        private readonly IBesaImportWebServiceProvider _besaImportWebServiceProvider;
        private readonly IDataInterfaceInformationProvider _dataInterfaceInformationProvider;
        private readonly bravizo.IPatientRepository _patientRepository;
        private readonly ITelbezoBesaSettingsProvider _settingsProvider;

        public PatientImportStrategy(bravizo.IPatientRepository patientRepository, IBesaImportWebServiceProvider besaImportWebServiceProvider, IDataInterfaceInformationProvider dataInterfaceInformationProvider, ITelbezoBesaSettingsProvider settingsProvider)
        {
            _patientRepository = patientRepository;
            _besaImportWebServiceProvider = besaImportWebServiceProvider;
            _dataInterfaceInformationProvider = dataInterfaceInformationProvider;
            _settingsProvider = settingsProvider;
        }


        #region Importexport related

        /// <summary>
        /// Value is true only when the resident and every partner import succeeded. ErrorCode holds
        /// the code of the last failure, and a partner failure replaces any earlier resident code
        /// with Unknown.
        /// </summary>
        public async Task<Result<bool>> Import(int seniorId)
        {
            var settings = _settingsProvider.GetTelbezoBesaSettings();
            string institutionId = settings.InstitutionId;
            var patient = await _patientRepository.WithIdAsync(seniorId);

            string residentId =  await _dataInterfaceInformationProvider.GetResidentId(seniorId, false);

            // ResidentId is empty -> stop sync here!!!
            if (string.IsNullOrEmpty(residentId))
            {
                var errMsg = "Noch keine residentID!";
                Serilog.Log.Warning(errMsg);
                throw new InvalidOperationException(errMsg);
            }


            // Without a current stay and address there is no resident to send.
            if (patient == null)
            {
                // Nothing is sent and the exchange date stays unchanged.
                return new Result<bool>() { Value = false, ErrorCode = ResultErrorCodes.UnknownResidentImportError };
            }

            BesaImportResidentForWsVo resident = CreateBesaImportResident(residentId, institutionId, patient);

            // Taken before any web call, so a change saved in TelbeZo while the import runs gets a
            // later date and IsChanged still reports it afterwards.
            var currentTime = DateTime.Now;
            // One service instance serves the resident call and all partner calls.
            var svc = _besaImportWebServiceProvider.Resolve();
            var retVal = new Result<bool>() { Value = false };
            try
            {
                svc.importResident(resident);
                retVal.Value = true;
            }
            catch (Exception exImportError)
            {
                bool isHandled = false;
                // TryToHandle some Soap-Error-Messages....
                if (exImportError is SoapException)
                {
                    // Fault messages are matched case-insensitively in this order, and the first
                    // match wins. For example, a message containing "Invalid value for stayType"
                    // yields InvalidStayType. Matched faults are neither logged nor rethrown.
                    Regex rxTransactionRolledBack = new Regex("Transaction has been rolled back", RegexOptions.IgnoreCase);
                    Regex rxInvalidValueForStayType = new Regex("Invalid value for stayType", RegexOptions.IgnoreCase);
                    Regex rxStayPeriod = new Regex("Stay period", RegexOptions.IgnoreCase);

                    if (rxTransactionRolledBack.IsMatch(exImportError.Message))
                    {
                        retVal.ErrorCode = ResultErrorCodes.BesaDoesNotSupportTenantsYet_RemoveThisErrorCodeAfterJune2017;    
                        isHandled = true;
                    }
                    else if (rxInvalidValueForStayType.IsMatch(exImportError.Message))
                    {
                        retVal.ErrorCode = ResultErrorCodes.InvalidStayType;
                        isHandled = true;
                    }
                    else if (rxStayPeriod.IsMatch(exImportError.Message))
                    {
                        retVal.ErrorCode = ResultErrorCodes.StayPeriodProblem;
                        isHandled = true;
                    }                       
                }
                // Any other exception, or a SOAP fault matching none of the patterns, becomes
                // UnknownResidentImportError. It is logged together with the resident serialized
                // as JSON at debug level.
                if (!isHandled)
                {
                    retVal.Value = false;
                    retVal.ErrorCode = ResultErrorCodes.UnknownResidentImportError;
                    Serilog.Log.Error(exImportError, "Fehler beim Abgleich der Stammdaten (importResident) Id: " + resident.residentId);
                    var info = JsonConvert.SerializeObject(resident);
                    Serilog.Log.Debug("Information zum Fehler (importResident):.{Info}", info);
                }
            }
            // partners exists?
            if (patient.Partners != null && patient.Partners.Any())
            {
                var partners = CreateBesaImportPartnerList(patient);
                foreach (var partner in partners)
                {
                    try
                    {
                        // Each partner is tried on its own; a failure is recorded and the loop
                        // goes on with the next one.
                        svc.importPartner(partner);
                        // Setting Value from ErrorCode keeps a partner success from hiding an
                        // earlier failure: after a failed resident import, Value stays false.
                        retVal.Value = retVal.ErrorCode == ResultErrorCodes.None;
                    }
                    catch (Exception exImportPartnerError)
                    {
                        retVal.Value = false;
                        // Unknown overwrites any resident code, so when both fail the caller sees
                        // 99 rather than the resident's code.
                        retVal.ErrorCode = ResultErrorCodes.Unknown;
                        Serilog.Log.Error(exImportPartnerError, "Fehler beim Abgleich der Bezugspersonen (importPartner) RId: " + resident.residentId + " PId: " + partner.partnerId);
                        var infoPartner = JsonConvert.SerializeObject(partner);
                        Serilog.Log.Debug("Information zum Fehler (importPartner). {Info}", infoPartner);
                    }
                }
            }
            // Only full success stamps the exchange time, so IsChanged keeps reporting a senior
            // whose import failed.
            if (retVal.Value)
            {
                await _dataInterfaceInformationProvider.SetDateExchangeResident(seniorId, currentTime);
            }

            return retVal;
        }
        #endregion
        
        #region Helper
        /// <summary>
        /// True only when TelbeZo's last change is strictly later than the last exchange; equal
        /// times count as unchanged.
        /// </summary>
        public async Task<bool> IsChanged(int seniorId)
        {
            var dateTelbezo = await _patientRepository.GetLastChangeAsync(seniorId);
            var dateInterface = await _dataInterfaceInformationProvider.GetDateExchangeResident(seniorId);

            return dateTelbezo > dateInterface;
        }

        /// <summary>
        /// Because of Math.Abs, the distance to the suspend date counts in either direction. With
        /// the default of 5, a date 3 days ago gives true, 6 days ago gives false, and a date 2
        /// days ahead also gives true. No date means not suspended.
        /// </summary>
        public async Task<bool> IsSuspended(int seniorId, int daysToSuspend = 5)
        {
            var dateSuspend = await _dataInterfaceInformationProvider.GetDateSuspendPatientImport(seniorId);
            // no suspend
            if (!dateSuspend.HasValue)
            {
                return false;
            }

            var daysSuspended = Math.Abs((DateTime.Now - dateSuspend.Value).TotalDays);

            return daysSuspended <= daysToSuspend;
        }

        /// <summary>
        /// Copies the patient into the web service object. residentId is the value passed in from
        /// the interface provider, not patient.ResidentID, and institutionId comes from the
        /// settings.
        /// </summary>
        private BesaImportResidentForWsVo CreateBesaImportResident(string residentId, string institutionId, Patient patient)
        {
            var resident = new BesaImportResidentForWsVo()
            {
                residentId = residentId,
                institutionId = institutionId,
                firstname = patient.Firstname,
                lastname = patient.Lastname,
                gender = patient.Gender,
                birthDate = patient.BirthDate.ToString("yyyy-MM-dd"),
                birthPlace = patient.BirthPlace,
                city = patient.City,
                cityOfOrigin = patient.CityOfOrigin,
                comingFrom = patient.ComingFrom,
                country = patient.Country,
                countryOrigin = patient.CountryOrigin,
                destination = patient.Destination,
                entryDate = patient.EntryDate.ToString("yyyy-MM-dd HH:mm"),
                exitDate = patient.ExitDate.HasValue? patient.ExitDate.Value.ToString("yyyy-MM-dd HH:mm") : string.Empty,
                lifeStyle =patient.LifeStyle,
                maritalStatus = patient.MaritalStatus,
                motherTongue = patient.MotherTongue,
                nationality = patient.Nationality,
                npa = patient.Postcode,
                numAVS = patient.NumAVS,
                phoneNumber = patient.PhoneNumber,
                politeness = patient.Politeness,
                profession = patient.Profession,
                religion = patient.Religion,
                room = patient.Room,
                stateOfOrigin = patient.StateOfOrigin,
                stayPeriodId = patient.StayPeriodId,
                stayType = patient.StayType,
                street = patient.Street,
                unit = patient.Unit
            };
            return resident;
        }

        /// <summary>
        /// Builds one partner object per entry of patient.Partners, which must not be null; the
        /// caller checks that first.
        /// </summary>
        private IEnumerable<BesaImportPartnerForWsVo> CreateBesaImportPartnerList(Patient patient)
        {
            List<BesaImportPartnerForWsVo> retVal = new List<BesaImportPartnerForWsVo>();
            foreach (var partner in patient.Partners)
            {
                // Each object takes residentId from patient.ResidentID, which can differ from the
                // id the resident import used. It sends relationEnd and the three insurance fields
                // as empty strings, whatever the partner holds.
                BesaImportPartnerForWsVo partnerVo = new BesaImportPartnerForWsVo()
                {
                    residentId = patient.ResidentID,
                    partnerId = partner.PartnerID,
                    relationType = partner.RelationType,
                    name = partner.Name,
                    firstname = partner.Firstname,
                    gender = partner.Gender,
                    relationStart = partner.RelationStart.ToString("yyyy-MM-dd"),
                    relationEnd = string.Empty,
                    street = partner.Street,
                    npa = partner.Postcode,
                    city = partner.City,
                    country = partner.Country,
                    professionnalPhone = partner.ProfessionalPhone,
                    mobilePhone = partner.MobilePhone,
                    privatePhone = partner.PrivatePhone,
                    email = partner.Email,
                    fax = partner.Fax,
                    comment = partner.Comment,
                    insuranceType = string.Empty,
                    insuranceNumber = string.Empty,
                    insuranceCardNumber = string.Empty,
                    relationship = partner.Relationship

                };
                retVal.Add(partnerVo);
            }
            return retVal;
        }


        #endregion
    }


}
