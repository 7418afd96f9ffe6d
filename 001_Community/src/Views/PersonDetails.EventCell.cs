/*
 * Builds the page that shows a person's event rows and adjusts font sizes to the space each view
 * gets. LoadPersonTemplate creates a one-row grid cell whose labels bind to the date, title,
 * community name and attendance counts of each list item, with styles taken from dynamic
 * resources. The date label's SizeChanged handler then picks a smaller font the narrower that
 * label is laid out. OnSizeAllocated separately enlarges a button's font once the page is wide
 * enough.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.Views;
using Community.Services;
using Community.Models;
using System.Resources;
using Community.AppResources;
using Community.Controls;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonDetails : ContentPage
    {       
        public PersonDetails()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Only widths of 240 or more change the font, and nothing restores the earlier size if
            // the page later becomes narrower.
            if(width>= 240)
            {
                BtnNoDepositFound.FontSize = 15;
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();            
        }

        /// <summary>
        /// Binding paths are lowercase strings, so they only resolve if the bound item has
        /// properties with exactly these names.
        /// </summary>
        private ViewCell LoadPersonTemplate()
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 5)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The star weights 3, 4.5, 0.5, 1 and 1 add up to 10, so the columns take 30%, 45%,
            // 5%, 10% and 10% of the row width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var eventDateLabel = new Label
            {
                StyleId = "lblEventDate",
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Day, abbreviated month name and four-digit year; the month abbreviation follows the
            // current culture.
            eventDateLabel.SetBinding(Label.TextProperty, new Binding("eventdate", stringFormat: "{0:dd-MMM-yyyy}"));
            eventDateLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            // The font is chosen after layout, once the label's width in its 30% column is known.
            eventDateLabel.SizeChanged += lblEventDate_SizeChanged;
            Grid.SetRow(eventDateLabel, 0);
            Grid.SetColumn(eventDateLabel, 0);
            grid.Children.Add(eventDateLabel);

            // Stacks the title above the community name inside the one wide column, so the row
            // keeps a single grid row.
            var titleStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            Grid.SetRow(titleStack, 0);
            Grid.SetColumn(titleStack, 1);

            var titleLabel = new Label { HorizontalTextAlignment = TextAlignment.Start };
            titleLabel.SetBinding(Label.TextProperty, new Binding("title"));
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            titleStack.Children.Add(titleLabel);

            var communityNameLabel = new Label { HorizontalOptions = LayoutOptions.Start };
            communityNameLabel.SetBinding(Label.TextProperty, new Binding("communityname"));
            communityNameLabel.SetDynamicResource(VisualElement.StyleProperty, "EntryLabel");
            titleStack.Children.Add(communityNameLabel);

            grid.Children.Add(titleStack);

            var paxLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
            paxLabel.SetBinding(Label.TextProperty, new Binding("noofpax"));
            paxLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            Grid.SetRow(paxLabel, 0);
            Grid.SetColumn(paxLabel, 2);
            grid.Children.Add(paxLabel);

            var presentsLabel = new Label { HorizontalTextAlignment = TextAlignment.Start };
            // With the pax label before it and the absent label after it, counts of 10, 7 and 3
            // read as "10 - 7 = 3" across the row.
            presentsLabel.SetBinding(Label.TextProperty, new Binding("presents", stringFormat: " - {0}"));
            presentsLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            Grid.SetRow(presentsLabel, 0);
            Grid.SetColumn(presentsLabel, 3);
            grid.Children.Add(presentsLabel);

            var absentLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            absentLabel.SetBinding(Label.TextProperty, new Binding("absent", stringFormat: "= {0}"));
            absentLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            Grid.SetRow(absentLabel, 0);
            Grid.SetColumn(absentLabel, 4);
            grid.Children.Add(absentLabel);

            var cell = new ViewCell { View = grid };
            cell.Appearing += Cell_Appearing;
            return cell;
        }

        private void lblEventDate_SizeChanged(object sender, EventArgs e)
        {
            if (sender is Label lbl)
            {
                // Adds a fixed 33 to the laid-out width and steps through bands 32 wide; for
                // example, a width of 50 gives 83, which first fits the 98 band and yields a font
                // size of 10.5.
                double requestedWidth = lbl.Width;
                double widthRequest = 33;
                double lblWidth = widthRequest + requestedWidth;

                if (lblWidth <= 66)
                {
                    lbl.FontSize = 9.5;
                    return;
                }
                if (lblWidth <= 98)
                {
                    lbl.FontSize = 10.5;
                    return;
                }
                if (lblWidth <= 130)
                {
                    lbl.FontSize = 12;
                    return;
                }
                // When the sum is above 162, meaning a label wider than 129, none of the bands
                // match and the font keeps its current size.
                if (lblWidth <= 162)
                {
                    lbl.FontSize = 14;
                    return;
                }
            }
        }
    }
}
