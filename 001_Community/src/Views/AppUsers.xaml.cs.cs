/*
 * Builds the page's whole UI in code: a searchable, pull-to-refresh member list, plus an edit
 * panel, a notification panel and a busy overlay. The three extra layers fill the page and start
 * hidden.
 */
using System;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.Controls;
using Newtonsoft.Json;
using Community.Models;

namespace Community.Views
{
    public partial class AppUsers : ContentPage
    {
        private SearchBar SearchinListView;
        private Label RowCounts;
        private ListView ListDetail;
        private ContentView AddEdit_Data;
        private Label membername;
        private CustomPicker usertype;
        private Button BtnSave;
        private Button BtnClose;
        private ContentView Notification_View;
        private CustomEntry noti_title;
        private CustomEditor noti_body;
        private StackLayout STK_AppCommand;
        private CustomEntry appcommand;
        private Button BtnSend;
        private Button BtnClose1;
        private ContentView overlay;

        /// <summary>
        /// The root AbsoluteLayout draws later children on top, so the busy overlay, added last,
        /// covers both panels.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetDynamicResource(StyleProperty, "ContBack");

            // Member list
            SearchinListView = new SearchBar { Placeholder = "Search" };
            SearchinListView.TextChanged += SearchinListView_TextChanged;
            SearchinListView.SetDynamicResource(StyleProperty, "ThemeSearchBar");

            RowCounts = new Label { HorizontalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 10, 0) };
            RowCounts.SetDynamicResource(StyleProperty, "RowCounter");

            var listHeader = new Grid();
            listHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            listHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8.2, GridUnitType.Star) });
            listHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.8, GridUnitType.Star) });

            var headerBackground = new BoxView();
            Grid.SetColumnSpan(headerBackground, 2);
            headerBackground.SetDynamicResource(StyleProperty, "ListViewHeader");
            listHeader.Children.Add(headerBackground);

            var nameHeader = new Label { Text = "Name of Person", Margin = new Thickness(5, 0, 0, 0) };
            Grid.SetRow(nameHeader, 0);
            Grid.SetColumn(nameHeader, 0);
            nameHeader.SetDynamicResource(StyleProperty, "ListViewHeaderLabel");
            listHeader.Children.Add(nameHeader);

            var typeHeader = new Label { Text = "Type" };
            Grid.SetRow(typeHeader, 0);
            Grid.SetColumn(typeHeader, 1);
            typeHeader.SetDynamicResource(StyleProperty, "ListViewHeaderLabel");
            listHeader.Children.Add(typeHeader);

            ListDetail = new ListView
            {
                HeightRequest = 150,
                Margin = new Thickness(5, 5, 5, 5),
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                Header = listHeader
            };
            ListDetail.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            ListDetail.ItemSelected += ListDetail_ItemSelected;
            ListDetail.Refreshing += ListDetail_Refreshing;
            ListDetail.SetDynamicResource(StyleProperty, "ThemeListView");
            ListDetail.ItemTemplate = new DataTemplate(CreateUserCell);

            var listLayout = new StackLayout { Spacing = 0 };
            AbsoluteLayout.SetLayoutBounds(listLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(listLayout, AbsoluteLayoutFlags.All);
            listLayout.Children.Add(SearchinListView);
            listLayout.Children.Add(RowCounts);
            listLayout.Children.Add(ListDetail);

            // Member edit panel
            var memberNameLabel = new Label { Text = "Member Name", HorizontalOptions = LayoutOptions.Start };
            memberNameLabel.SetDynamicResource(StyleProperty, "EntryLabel");

            membername = new Label();
            membername.SetDynamicResource(Label.TextColorProperty, "DarkTextColor");

            var userTypeLabel = new Label
            {
                Text = "User Type",
                HorizontalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Black
            };

            usertype = new CustomPicker { ItemDisplayBinding = new Binding("usertypename") };
            usertype.SetBinding(Picker.ItemsSourceProperty, new Binding("ModelUserType"));
            usertype.SetDynamicResource(StyleProperty, "ObjPicker");

            var userTypeFrame = new Frame { Content = usertype };
            userTypeFrame.SetDynamicResource(StyleProperty, "EditorFrame");

            BtnSave = new Button { Text = "Save" };
            BtnSave.Clicked += BtnSave_Clicked;
            BtnClose = new Button { Text = "Close" };
            BtnClose.Clicked += BtnClose_Clicked;

            var editButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0)
            };
            editButtons.Children.Add(BtnSave);
            editButtons.Children.Add(BtnClose);

            var editLayout = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0)
            };
            editLayout.Children.Add(memberNameLabel);
            editLayout.Children.Add(membername);
            editLayout.Children.Add(userTypeLabel);
            editLayout.Children.Add(userTypeFrame);
            editLayout.Children.Add(editButtons);

            AddEdit_Data = new ContentView
            {
                BackgroundColor = Color.FromHex("#C0808080"),
                IsVisible = false,
                Content = new ScrollView { Orientation = ScrollOrientation.Vertical, Content = editLayout }
            };
            AbsoluteLayout.SetLayoutBounds(AddEdit_Data, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(AddEdit_Data, AbsoluteLayoutFlags.All);

            // Notification panel
            var titleLabel = new Label { Text = "Title", HorizontalOptions = LayoutOptions.Start };
            titleLabel.SetDynamicResource(StyleProperty, "EntryLabel");

            noti_title = new CustomEntry();
            noti_title.SetDynamicResource(StyleProperty, "ObjEntry");
            var titleFrame = new Frame { Content = noti_title };
            titleFrame.SetDynamicResource(StyleProperty, "EditorFrame");

            var messageLabel = new Label { Text = "Message", HorizontalOptions = LayoutOptions.Start };
            messageLabel.SetDynamicResource(StyleProperty, "EntryLabel");

            noti_body = new CustomEditor { HeightRequest = 70 };
            noti_body.SetDynamicResource(StyleProperty, "ObjEdit");
            var bodyFrame = new Frame { Content = noti_body };
            bodyFrame.SetDynamicResource(StyleProperty, "EditorFrame");

            var urlLabel = new Label { Text = "URL", HorizontalOptions = LayoutOptions.Start };
            urlLabel.SetDynamicResource(StyleProperty, "EntryLabel");

            appcommand = new CustomEntry { Keyboard = Keyboard.Url };
            appcommand.SetDynamicResource(StyleProperty, "ObjEntry");
            var appCommandFrame = new Frame { Content = appcommand };
            appCommandFrame.SetDynamicResource(StyleProperty, "EditorFrame");

            STK_AppCommand = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, IsVisible = false };
            STK_AppCommand.Children.Add(urlLabel);
            STK_AppCommand.Children.Add(appCommandFrame);

            BtnSend = new Button { Text = "Send" };
            BtnSend.Clicked += BtnSend_Clicked;
            BtnClose1 = new Button { Text = "Close" };
            BtnClose1.Clicked += BtnClose1_Clicked;

            var notificationButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0)
            };
            notificationButtons.Children.Add(BtnSend);
            notificationButtons.Children.Add(BtnClose1);

            var notificationLayout = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0)
            };
            notificationLayout.Children.Add(titleLabel);
            notificationLayout.Children.Add(titleFrame);
            notificationLayout.Children.Add(messageLabel);
            notificationLayout.Children.Add(bodyFrame);
            notificationLayout.Children.Add(STK_AppCommand);
            notificationLayout.Children.Add(notificationButtons);

            Notification_View = new ContentView
            {
                BackgroundColor = Color.FromHex("#C0808080"),
                IsVisible = false,
                Content = new ScrollView { Orientation = ScrollOrientation.Vertical, Content = notificationLayout }
            };
            AbsoluteLayout.SetLayoutBounds(Notification_View, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(Notification_View, AbsoluteLayoutFlags.All);

            // Busy overlay
            var busyIndicator = new ActivityIndicator { IsRunning = true };
            busyIndicator.SetDynamicResource(StyleProperty, "ThemeActivityIndicator");

            var busyLayout = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            busyLayout.Children.Add(busyIndicator);

            overlay = new ContentView { IsVisible = false, Content = busyLayout };
            overlay.SetDynamicResource(StyleProperty, "ThemeOverlayWaiting");

            var root = new AbsoluteLayout();
            root.Children.Add(listLayout);
            root.Children.Add(AddEdit_Data);
            root.Children.Add(Notification_View);
            root.Children.Add(overlay);

            Content = root;
        }
    }
}
