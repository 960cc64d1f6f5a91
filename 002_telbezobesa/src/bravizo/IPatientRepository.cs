/*
 * Patient store access: a connection check, a senior's last change time, and lookups of one or
 * several patients by ID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using telbezo.besa.Model;

namespace telbezo.besa.bravizo
{
  public interface IPatientRepository
  {
    Task<bool> CheckConnection();

    Task<DateTime> GetLastChangeAsync(int seniorId);

    Task<Patient> WithIdAsync(int seniorId);

    Task<IEnumerable<Patient>> WithIdAsync(IEnumerable<int> seniorIds);
  }
}
