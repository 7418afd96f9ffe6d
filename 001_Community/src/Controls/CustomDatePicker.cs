/*
 * Subclasses DatePicker without adding any behavior; the constructor is empty.
 */
using Xamarin.Forms;
namespace Community.Controls
{
    public class CustomDatePicker : DatePicker
    {
        public CustomDatePicker()
        {
        }
    }
}
