/*
 * Subclasses Editor without adding any behavior; the constructor is empty.
 */
using Xamarin.Forms;
namespace Community.Controls
{
    public class CustomEditor : Editor
    {
        public CustomEditor()
        {
        }
    }   
}
