/*
 * Holds one TIP with an integer ADET and a decimal TUTAR, with no checks.
 */
namespace Valbeno.MobileApp.Views
{
    public class IziOzetModel
    {
        public string TIP { get; set; }
        public int ADET { get; set; }
        public decimal TUTAR { get; set; }
    }
}
