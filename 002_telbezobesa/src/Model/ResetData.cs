/*
 * Carries the SeniorId whose ResidentId link the admin reset clears.
 */
using System;

namespace telbezo.besa.Model
{
    public class ResetData
    {
        public Int32 SeniorId {get; set;} 
    }
}
