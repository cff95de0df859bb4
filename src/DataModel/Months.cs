/*
 * English month names in calendar order, January at index 0; the property returns the shared array
 * itself, not a copy.
 */
namespace DataModel
{
    public class Months
    {
        //--------------------------------------------
        private static string[] monthNames_ = new string[] {
            "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"
        };
        public static string[] MonthNames { get { return monthNames_; } }
    }
}
