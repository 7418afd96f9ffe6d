/*
 * Subclasses TimePicker without adding any behavior; the constructor is empty.
 */
using Xamarin.Forms;
namespace Community.Controls
{
    public class CustomTimePicker : TimePicker
    {
        public CustomTimePicker()
        {
        }
    }
}
