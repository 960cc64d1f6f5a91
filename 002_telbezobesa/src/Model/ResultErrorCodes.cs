/*
 * Numeric outcome codes for the patient import and their German user messages. Some messages
 * include tags such as strong and br.
 */
namespace telbezo.besa.Model
{
    public static class ResultErrorCodes
    {
        public const int None = 0;
        public const int ResidentNotFound = 1;
        /// <summary>
        /// Set when a SOAP fault reports a rolled-back transaction; GetErrorMessage has no text for
        /// it.
        /// </summary>
        public const int BesaDoesNotSupportTenantsYet_RemoveThisErrorCodeAfterJune2017 = 2;
        public const int InvalidStayType = 3;
        public const int ResidentIdEmpty = 4;
        public const int StayPeriodProblem = 5;
        /// <summary>
        /// 98 marks an unmatched failure of the resident import, and 99 a failed partner import.
        /// </summary>
        public const int UnknownResidentImportError = 98;
        public const int Unknown = 99;

        /// <summary>
        /// Returns an empty string for None, for code 2 and for any number not listed, so callers
        /// cannot tell these apart by the text alone.
        /// </summary>
        public static string GetErrorMessage(int errorCode)
        {
            var retVal = "";
            if (errorCode == ResidentNotFound)
            {
                retVal = "Die Person scheint in BESA noch nicht importiert oder verknüpft worden zu sein. Wechseln Sie in die BESA-Software und wählen Sie dort: Verwaltung > Bewohnerdossiers > Importieren";
            }
            else if (errorCode == InvalidStayType)
            {
                retVal = "<strong>Fehler:</strong> Bei der aktuellen Belegung muss die Aufnahmeart angegeben werden.";
            }
            else if (errorCode == ResidentIdEmpty)
            {
                retVal = "Die Zuordnung der Person zwischen BESA und TelbeZo ist nicht möglich. Vergleichen Sie die 'Nummer des Bewohners' in BESA und die 'Klienten-Nummer' in TelbeZo.";
            }
            else if (errorCode == StayPeriodProblem)
            {
                retVal = "<strong>Fehler beim Stammdatenabgleich</strong> <br/> Eventuell passt der Aufenthalt in BESA und die Belegung in TelbeZo nicht zusammen. ";
            }
            else if (errorCode == UnknownResidentImportError)
            {
                retVal = "<strong>Fehler beim Stammdatenabgleich</strong> <br/> Bei der Aktualisierung der Stammdaten in BESA ist ein unbekannter Fehler aufgetreten. ";
            }
            else if (errorCode == Unknown)
            {
                retVal = "Es ist ein unbekannter Fehler aufgetreten.";
            }
            return retVal;
        }
    }
}
