/*
 * Sends one senior's measures and returns a text result.
 */
using System.Threading.Tasks;

namespace telbezo.besa.Services
{
  public interface ICareImportStrategy
  {
    Task<string> SendBesaMeasures(int seniorId);
  }
}
