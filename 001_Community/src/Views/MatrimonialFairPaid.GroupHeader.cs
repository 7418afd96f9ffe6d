/*
 * Builds the page and a list group-header cell whose label shows the bound group's Nativename,
 * styled from resource keys with a thin separator line beneath.
 */
using Community.Models;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Extensions;
using Community.Helpers;
using Community.Services;

namespace Community.Views
{
	public partial class MatrimonialFairPaid : ContentPage
	{
		public MatrimonialFairPaid()
		{
			InitializeComponent();
		}

		private static ViewCell CreateGroupHeaderCell()
		{
			var header = new StackLayout();
			// Dynamic resources re-apply if the resource dictionary entry is replaced at runtime,
			// unlike a one-time style lookup.
			header.SetDynamicResource(VisualElement.StyleProperty, "ListViewGroupHeader");

			var nameLabel = new Label();
			nameLabel.SetBinding(Label.TextProperty, "Nativename");
			nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewGroupHeaderLabel");
			header.Children.Add(nameLabel);

			// A 1-unit-high empty layout whose background color draws the divider line.
			var separator = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HeightRequest = 1,
				Margin = new Thickness(0, 2, 0, 0)
			};
			separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkTextColor");
			header.Children.Add(separator);

			return new ViewCell
			{
				Height = 40,
				View = header
			};
		}
	}
}
