/*
 * Builds, in code, the list cell that shows one signup record on the NewSignup page, and returns
 * it as a ViewCell for the page's list. Labels are bound to fields of the row's data item, and
 * their look comes from dynamic style resources. The details stack sits in a one-column grid
 * inside a frame, and the frame is wrapped in a SwipeView. Swiping one way shows the WhatsApp and
 * Edit actions, and swiping the other way runs View. Each action calls a handler on the page, and
 * every cell subscribes to those same handlers.
 */
using Community.Controls;
using Community.Models;
using Plugin.FirebasePushNotification;
using Plugin.Screenshot;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class NewSignup : ContentPage
    {
        /// <summary>
        /// The object return type matches the Func&lt;object&gt; that a DataTemplate constructor
        /// takes. A new cell with its own name scope is built on each call.
        /// </summary>
        private object LoadSignupCellTemplate()
        {
            var cell = new ViewCell();
            // Each cell gets its own name scope, so every cell can register the same swipe item
            // names without clashing with the others.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            var whatsAppItem = new SwipeItem
            {
                StyleId = "SWP_WhatsApp",
                IconImageSource = "icon_whatsapp.png",
                BackgroundColor = Color.Red
            };
            nameScope.RegisterName("SWP_WhatsApp", whatsAppItem);
            whatsAppItem.Invoked += SWP_WhatsApp_Invoked;

            var editItem = new SwipeItem
            {
                StyleId = "SWP_Edit",
                IconImageSource = "icon_toolbar_edit.png",
                BackgroundColor = Color.Red
            };
            nameScope.RegisterName("SWP_Edit", editItem);
            editItem.Invoked += SWP_Edit_Invoked;
            // The Edit action can be hidden per row, because its visibility follows the row item's
            // iseditvisible value.
            editItem.SetBinding(SwipeItem.IsVisibleProperty, "iseditvisible");

            // Reveal mode keeps these two actions open after the swipe, so the user can tap either
            // of them.
            var leftItems = new SwipeItems { Mode = SwipeMode.Reveal };
            leftItems.Add(whatsAppItem);
            leftItems.Add(editItem);

            var openItem = new SwipeItem
            {
                StyleId = "SWP_Open",
                Text = "View",
                BackgroundColor = Color.Red
            };
            nameScope.RegisterName("SWP_Open", openItem);
            openItem.Invoked += SWP_Open_Invoked;

            // Execute mode runs the single View action as soon as the swipe completes, so no extra
            // tap is needed.
            var rightItems = new SwipeItems { Mode = SwipeMode.Execute };
            rightItems.Add(openItem);

            var memberNameLabel = new Label { TextColor = Color.Black };
            memberNameLabel.SetBinding(Label.TextProperty, "membername");
            // A dynamic resource looks up the style from the resource dictionaries when the cell
            // is shown, and it picks up any later change to that resource.
            memberNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");

            var nativeAreaLabel = new Label();
            // The "{0}" format simply shows the value as text.
            nativeAreaLabel.SetBinding(Label.TextProperty, new Binding("nativearea", stringFormat: "{0}"));
            nativeAreaLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var nativeNameLabel = new Label();
            // The bound native name is shown after a fixed prefix.
            nativeNameLabel.SetBinding(Label.TextProperty, new Binding("nativename", stringFormat: "વતન : {0}"));
            nativeNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var cityImage = new Image { HorizontalOptions = LayoutOptions.Start };
            cityImage.SetDynamicResource(VisualElement.StyleProperty, "Img_City");

            var cityNameLabel = new Label();
            cityNameLabel.SetBinding(Label.TextProperty, "cityname");
            cityNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var placeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5d
            };
            placeLayout.Children.Add(nativeAreaLabel);
            placeLayout.Children.Add(nativeNameLabel);
            placeLayout.Children.Add(cityImage);
            placeLayout.Children.Add(cityNameLabel);

            var mobileImage = new Image();
            mobileImage.SetDynamicResource(VisualElement.StyleProperty, "MobileIcon");

            var mobileLabel = new Label();
            // The leading space keeps the number apart from the icon, because this row has zero
            // spacing.
            mobileLabel.SetBinding(Label.TextProperty, new Binding("mobileno", stringFormat: " {0}"));
            mobileLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");

            var mobileLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d
            };
            mobileLayout.Children.Add(mobileImage);
            mobileLayout.Children.Add(mobileLabel);

            var createdOnLabel = new Label();
            // The format turns the bound createon value into a day-month-year date followed by a
            // time.
            createdOnLabel.SetBinding(Label.TextProperty, new Binding("createon", stringFormat: "Signup On : {0:dd-MMM-yyyy HH:mm tt}"));
            createdOnLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var createdOnLayout = new StackLayout();
            createdOnLayout.Children.Add(createdOnLabel);

            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5d, 5d, 0d, 5d),
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0d
            };
            Grid.SetColumn(detailsLayout, 0);
            detailsLayout.Children.Add(memberNameLabel);
            detailsLayout.Children.Add(placeLayout);
            detailsLayout.Children.Add(mobileLayout);
            detailsLayout.Children.Add(createdOnLayout);

            var grid = new Grid { VerticalOptions = LayoutOptions.Center };
            // With only one row and one star column, the 40 star weight has no effect on the size,
            // and the details fill the grid.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.Children.Add(detailsLayout);

            var frame = new Frame
            {
                HasShadow = false,
                CornerRadius = 0f,
                Content = grid
            };
            frame.SetDynamicResource(VisualElement.StyleProperty, "ThemeFrame");
            // The background colour is bound to the row item's BackGrdClr value, and this binding
            // overrides any background that the ThemeFrame style sets.
            frame.SetBinding(VisualElement.BackgroundColorProperty, "BackGrdClr");

            var swipeView = new SwipeView
            {
                LeftItems = leftItems,
                RightItems = rightItems,
                Content = frame
            };

            // The SwipeView becomes the cell's whole view, so the swipe actions cover the full
            // row.
            cell.View = swipeView;
            return cell;
        }
    }
}
