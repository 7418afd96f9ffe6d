/*
 * A tabbed page whose content comes from its compiled XAML, with no code-behind logic.
 */
using Community.AppResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml.Diagnostics;

namespace Community.Views.NearMe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NearMeTab : TabbedPage
    {
        #region Constructor
        public NearMeTab()
        {
            // Builds the elements declared in the XAML; the page has no content without this call.
            InitializeComponent();
        }
        #endregion
    }
}
