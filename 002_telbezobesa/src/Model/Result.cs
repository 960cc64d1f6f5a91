/*
 * A value plus an ErrorCode; the default code 0 equals ResultErrorCodes.None.
 */
namespace telbezo.besa.Model
{
    public class Result<T>
    {
        public T Value { get; set; }
        public int ErrorCode { get; set; }
    }
}
