/*
 * Plain data holder for one measure: its number, frequency and details.
 */
namespace telbezo.besa.Model
{
    public class BesaMeasure 
    {
        public string MeasureNumber { get; set; }
        public float Frequency { get; set; }
        public string Details { get; set; }
    }
}
