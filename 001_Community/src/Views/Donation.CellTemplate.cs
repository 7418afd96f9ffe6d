/*
 * Builds the row template for a donation list in code: a ViewCell holding a three-row,
 * three-column Grid whose photo, labels and panels are bound by property name to whatever item
 * becomes the cell's binding context. Most text labels come from one factory so they share a
 * dynamically applied style. Payment details sit in a panel shown only when the item's "ispaid"
 * value is true, while a separate "UNPAID" marker follows "showpaidinfo". Each cell built is wired
 * to the page's Cell_Appearing handler before it is returned.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Community.Models;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Donation : ContentPage
    {
        /// <summary>
        /// The Style follows the "ListViewContentSubTitle" resource dynamically, so replacing that
        /// resource later restyles every label already made here, not only new ones.
        /// </summary>
        private static Label CreateSubTitleLabel()
        {
            var label = new Label();
            label.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            return label;
        }

        /// <summary>
        /// Returns a new cell on each call. Bindings use path strings, so a misspelled or absent
        /// property on the item leaves that element at its default value.
        /// </summary>
        private ViewCell CreateDonationCell()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths split the available width 1.5 : 5 : 3.5 out of 10, giving the photo
            // column 15%, the middle column 50% and the amount column 35%.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) });

            var photo = new Image { HeightRequest = 90d };
            photo.SetBinding(Image.SourceProperty, "pImg");
            Grid.SetRow(photo, 0);
            Grid.SetColumn(photo, 0);
            // Spanning all three rows keeps the photo beside the member name, donation name and
            // details stack.
            Grid.SetRowSpan(photo, 3);
            grid.Children.Add(photo);

            var memberName = CreateSubTitleLabel();
            memberName.SetBinding(Label.TextProperty, "membername");
            memberName.Margin = new Thickness(5d, 5d, 0d, 0d);
            Grid.SetRow(memberName, 0);
            Grid.SetColumn(memberName, 1);
            Grid.SetColumnSpan(memberName, 2);
            grid.Children.Add(memberName);

            // Shares row 0 and columns 1–2 with the member name. End alignment pins it to the
            // right edge, so the two overlap only when the name is long.
            var unpaid = new Label
            {
                Text = "UNPAID",
                HorizontalOptions = LayoutOptions.End,
                TextColor = Color.Red,
                FontAttributes = FontAttributes.Bold
            };
            unpaid.SetBinding(VisualElement.IsVisibleProperty, "showpaidinfo");
            Grid.SetRow(unpaid, 0);
            Grid.SetColumn(unpaid, 1);
            Grid.SetColumnSpan(unpaid, 2);
            grid.Children.Add(unpaid);

            var donationName = CreateSubTitleLabel();
            // The format wraps the bound value in parentheses, so a value of "Fund" shows as "(
            // Fund )".
            donationName.SetBinding(Label.TextProperty, new Binding("donationname", stringFormat: "( {0} )"));
            Grid.SetRow(donationName, 1);
            Grid.SetColumn(donationName, 1);
            grid.Children.Add(donationName);

            var amount = CreateSubTitleLabel();
            amount.SetBinding(Label.TextProperty, "amount");
            amount.FontAttributes = FontAttributes.Bold;
            amount.HorizontalOptions = LayoutOptions.End;
            amount.VerticalOptions = LayoutOptions.Start;
            Grid.SetRow(amount, 1);
            Grid.SetColumn(amount, 2);
            grid.Children.Add(amount);

            // Holds the native-name line and the paid panel as one vertical stack across columns
            // 1–2 of the last row, with no spacing between lines.
            var details = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0d
            };
            Grid.SetRow(details, 2);
            Grid.SetColumn(details, 1);
            Grid.SetColumnSpan(details, 2);

            var nativeRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2d };
            var nativeCaption = CreateSubTitleLabel();
            nativeCaption.Text = Community.AppResources.Resources.Native;
            nativeRow.Children.Add(nativeCaption);
            var nativeSeparator = CreateSubTitleLabel();
            nativeSeparator.Text = ":";
            nativeRow.Children.Add(nativeSeparator);
            var nativeName = CreateSubTitleLabel();
            nativeName.SetBinding(Label.TextProperty, "nativename");
            nativeRow.Children.Add(nativeName);
            details.Children.Add(nativeRow);

            var paidInfo = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d };
            // Binding visibility on the container hides the date row and the reference row
            // together, rather than needing a binding on each.
            paidInfo.SetBinding(VisualElement.IsVisibleProperty, "ispaid");

            var paidDateRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2d };
            var paidDateCaption = CreateSubTitleLabel();
            paidDateCaption.Text = "Dt. ";
            paidDateRow.Children.Add(paidDateCaption);
            var paidDate = CreateSubTitleLabel();
            // The pattern gives a two-digit day, abbreviated month name, four-digit year and a
            // 12-hour clock with an AM/PM designator. Month and designator text depend on the
            // current culture.
            paidDate.SetBinding(Label.TextProperty, new Binding("paiddate", stringFormat: "{0:dd-MMM-yyyy hh:mm tt}"));
            paidDateRow.Children.Add(paidDate);
            paidInfo.Children.Add(paidDateRow);

            var referenceRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2d };
            var referenceCaption = CreateSubTitleLabel();
            referenceCaption.Text = "Ref. : ";
            referenceRow.Children.Add(referenceCaption);
            var referenceNumber = CreateSubTitleLabel();
            referenceNumber.SetBinding(Label.TextProperty, "refno");
            referenceRow.Children.Add(referenceNumber);
            // The " / " separator sits between the reference number and the remarks, and stays
            // visible even when either bound value is empty.
            var referenceSeparator = CreateSubTitleLabel();
            referenceSeparator.Text = " / ";
            referenceRow.Children.Add(referenceSeparator);
            var remarks = CreateSubTitleLabel();
            remarks.SetBinding(Label.TextProperty, "remarks");
            referenceRow.Children.Add(remarks);
            paidInfo.Children.Add(referenceRow);

            details.Children.Add(paidInfo);
            grid.Children.Add(details);

            var cell = new ViewCell { View = grid };
            // Each cell subscribes to the page's handler, so every row built here reports its
            // appearance to the same page method.
            cell.Appearing += Cell_Appearing;
            return cell;
        }
    }
}
