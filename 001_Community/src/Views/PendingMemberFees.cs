/*
 * Builds the row template for a list of pending member fees. Each row is a cell holding a
 * two-column grid: the member name, a duration line and a native-name line are stacked on the
 * left, and the fee amount sits on the right. Text is bound to the row item's properties. Styles
 * are linked by resource key, so they follow later resource changes. Every cell created hooks the
 * page's ViewCell_Appearing and OnBindingContextChanged handlers.
 */
#pragma warning disable 1591
using Xamarin.Forms;

namespace Community.Views {
	public partial class PendingMemberFees : global::Xamarin.Forms.ContentPage {
		private global::Xamarin.Forms.DataTemplate LoadDataTemplate ()
		{
			// The lambda is a factory that runs each time the list needs a new cell, so every row
			// gets its own controls and none are shared.
			return new global::Xamarin.Forms.DataTemplate (() => {
				var __rootcell = new global::Xamarin.Forms.ViewCell();
				// A separate name scope per cell keeps element names in one row from clashing with
				// those of the page or of other rows.
				global::Xamarin.Forms.Internals.NameScope.SetNameScope (__rootcell, new global::Xamarin.Forms.Internals.NameScope ());
				__rootcell.Appearing += ViewCell_Appearing;
				// Subscribing before the list assigns the row's item lets the handler see that
				// first assignment.
				__rootcell.BindingContextChanged += OnBindingContextChanged;

				var __rootGrid = new global::Xamarin.Forms.Grid();
				__rootGrid.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				__rootGrid.Margin = new global::Xamarin.Forms.Thickness(0, 0, 0, 5);
				__rootGrid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition(){Height = global::Xamarin.Forms.GridLength.Auto});
				// Star widths 8 and 2 split the row 80/20; a 300-unit-wide row gives 240 for the
				// details and 60 for the amount.
				__rootGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition(){Width = new global::Xamarin.Forms.GridLength(8, global::Xamarin.Forms.GridUnitType.Star)});
				__rootGrid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition(){Width = new global::Xamarin.Forms.GridLength(2, global::Xamarin.Forms.GridUnitType.Star)});

				var detailsStack = new global::Xamarin.Forms.StackLayout();
				global::Xamarin.Forms.Grid.SetRow(detailsStack, 0);
				global::Xamarin.Forms.Grid.SetColumn(detailsStack, 0);
				detailsStack.Orientation = global::Xamarin.Forms.StackOrientation.Vertical;
				detailsStack.Margin = new global::Xamarin.Forms.Thickness(5, 0, 0, 5);
				detailsStack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				detailsStack.Spacing = 0;

				var memberNameLabel = new global::Xamarin.Forms.Label();
				// Binding paths are property names on the row item and must match it exactly,
				// lower case included.
				memberNameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "membername");
				// A dynamic resource stays tied to the key, so replacing the style resource
				// restyles rows already on screen.
				memberNameLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "ListViewContentTitle");
				detailsStack.Children.Add(memberNameLabel);

				var durationStack = new global::Xamarin.Forms.StackLayout();
				durationStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
				durationStack.Spacing = 2;

				var durationCaptionLabel = new global::Xamarin.Forms.Label();
				// The caption is fixed text; only the value beside it is bound.
				durationCaptionLabel.Text = "Duration : ";
				durationCaptionLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "ListViewContentDetails");
				durationStack.Children.Add(durationCaptionLabel);

				var durationLabel = new global::Xamarin.Forms.Label();
				durationLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "FromTo");
				durationLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "ListViewContentDetails");
				durationStack.Children.Add(durationLabel);

				detailsStack.Children.Add(durationStack);

				var nativeStack = new global::Xamarin.Forms.StackLayout();
				nativeStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
				nativeStack.Spacing = 2;

				var nativeImage = new global::Xamarin.Forms.Image();
				// Nothing is bound on the image, so everything about it comes from the Img_Native
				// style.
				nativeImage.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "Img_Native");
				nativeStack.Children.Add(nativeImage);

				var nativeNameLabel = new global::Xamarin.Forms.Label();
				nativeNameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "nativename");
				nativeNameLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "ListViewContentDetails");
				// Tail truncation keeps a long native name on one line ending in an ellipsis,
				// instead of making the row taller.
				nativeNameLabel.LineBreakMode = global::Xamarin.Forms.LineBreakMode.TailTruncation;
				nativeStack.Children.Add(nativeNameLabel);

				detailsStack.Children.Add(nativeStack);
				__rootGrid.Children.Add(detailsStack);

				var amountStack = new global::Xamarin.Forms.StackLayout();
				global::Xamarin.Forms.Grid.SetRow(amountStack, 0);
				// The amount goes in the narrow right-hand column.
				global::Xamarin.Forms.Grid.SetColumn(amountStack, 1);
				amountStack.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
				amountStack.Margin = new global::Xamarin.Forms.Thickness(5, 0, 0, 5);
				amountStack.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				amountStack.Spacing = 0;

				var feesAmountLabel = new global::Xamarin.Forms.Label();
				feesAmountLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "feesamount");
				feesAmountLabel.SetDynamicResource(global::Xamarin.Forms.VisualElement.StyleProperty, "ListViewContentDetails");
				amountStack.Children.Add(feesAmountLabel);

				__rootGrid.Children.Add(amountStack);

				__rootcell.View = __rootGrid;
				return __rootcell;
			});
		}

	}
}
