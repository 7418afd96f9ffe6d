/*
 * A tabbed page whose layout comes from its compiled XAML markup.
 */
using Community.AppResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.Missing
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MissingTabbed : TabbedPage
	{
		public MissingTabbed()
		{
			// Builds the page's elements from XAML before anything uses them.
			InitializeComponent();
		}
	}
}
