/*
 * Builds the page in code: a search bar with a date picker above a grouped, pull-to-refresh list,
 * plus three full-page overlays (name editor, map panel, busy spinner). All of them are stacked in
 * one absolute layout and start hidden.
 */
using Community.Controls;
using Community.Models;
using Community.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatedRecord : ContentPage
    {
        public string memberid, familyid;
        string fullname, lastname, memberbloodgroup, bloodgroup;

        SearchBar SearchinListView;
        StackLayout STK_SearchDate;
        CustomDatePicker PicDate;
        Label RowCounts;
        ListView ListDetail;
        /// <summary>
        /// Name-editing popup that covers the whole page with a translucent grey backdrop.
        /// </summary>
        ContentView AddEdit_Data;
        Label lblMemberName;
        CustomEntry membername;
        Image btnLanguageNameChange;
        Button BtnSave;
        Button BtnClose;
        ContentView View_Maps;
        /// <summary>
        /// Busy overlay, added last to the root layout so it draws above every other view.
        /// </summary>
        ContentView overlay;

        public UpdatedRecord(string _memberid, string _familyid, string _fullname, string _lastname, string _memberbloodgroup)
        {
            this.memberid = _memberid;
            this.familyid = _familyid;
            this.fullname = _fullname;
            this.lastname = _lastname;
            this.memberbloodgroup = _memberbloodgroup;

            InitializeComponent();
        }

        /// <summary>
        /// The list's refresh spinner follows the IsBusy property through its one-way binding.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetDynamicResource(VisualElement.StyleProperty, "ContBack");

            // Search bar with date filter
            SearchinListView = new SearchBar { Placeholder = "Search" };
            Grid.SetColumn(SearchinListView, 0);
            SearchinListView.SetDynamicResource(VisualElement.StyleProperty, "ThemeSearchBar");
            SearchinListView.SearchButtonPressed += SearchinListView_SearchButtonPressed;
            SearchinListView.TextChanged += SearchinListView_TextChanged;

            PicDate = new CustomDatePicker { Format = "dd-MMM-yyyy" };
            PicDate.SetDynamicResource(VisualElement.StyleProperty, "ObjDatePicker");

            var dateFrame = new Frame { Content = PicDate };
            dateFrame.SetDynamicResource(VisualElement.StyleProperty, "EditorFrame");

            var searchButton = new ImageButton
            {
                Source = (ImageSource)new ImageFromResource { Source = "Community.Images.icon_dashboard_search.png" }.ProvideValue(null),
                WidthRequest = 32,
                HeightRequest = 32,
                BackgroundColor = Color.Transparent
            };
            searchButton.Clicked += ImageButton_Clicked;

            STK_SearchDate = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 1 };
            Grid.SetColumn(STK_SearchDate, 1);
            STK_SearchDate.Children.Add(dateFrame);
            STK_SearchDate.Children.Add(searchButton);

            var searchGrid = new Grid();
            searchGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "SearchBackground");
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            searchGrid.Children.Add(SearchinListView);
            searchGrid.Children.Add(STK_SearchDate);

            RowCounts = new Label { HorizontalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 10, 0) };
            RowCounts.SetDynamicResource(VisualElement.StyleProperty, "RowCounter");

            // Grouped list
            ListDetail = new ListView
            {
                HeightRequest = 150,
                Margin = new Thickness(5),
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                IsGroupingEnabled = true,
                GroupDisplayBinding = new Binding("communityid")
            };
            ListDetail.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            ListDetail.ItemSelected += ListDetail_ItemSelected;
            ListDetail.Refreshing += ListDetail_Refreshing;
            ListDetail.SetDynamicResource(VisualElement.StyleProperty, "ThemeListView");
            ListDetail.GroupHeaderTemplate = CreateGroupHeaderTemplate();
            ListDetail.ItemTemplate = new DataTemplate(CreateRecordCell);

            var mainStack = new StackLayout { Spacing = 0 };
            AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);
            mainStack.Children.Add(searchGrid);
            mainStack.Children.Add(RowCounts);
            mainStack.Children.Add(ListDetail);

            // Name editing popup
            lblMemberName = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            lblMemberName.SetDynamicResource(Label.TextColorProperty, "DarkTextColor");

            var localNameLabel = new Label
            {
                Text = "Name in Local Language ( e.g. રમેશ કુમાર શાહ )",
                HorizontalOptions = LayoutOptions.Start
            };
            localNameLabel.SetDynamicResource(VisualElement.StyleProperty, "EntryLabel");

            membername = new CustomEntry
            {
                Placeholder = "પુરુ નામ",
                ReturnType = ReturnType.Next,
                Keyboard = Keyboard.Create(KeyboardFlags.Suggestions | KeyboardFlags.CapitalizeWord)
            };
            Grid.SetRow(membername, 0);
            Grid.SetColumn(membername, 0);
            membername.Unfocused += membername_Unfocused;
            membername.SetDynamicResource(VisualElement.StyleProperty, "ObjEntry");

            var nameFrame = new Frame { Content = membername };
            nameFrame.SetDynamicResource(VisualElement.StyleProperty, "EditorFrame");

            btnLanguageNameChange = new Image();
            Grid.SetRow(btnLanguageNameChange, 0);
            Grid.SetColumn(btnLanguageNameChange, 1);
            btnLanguageNameChange.SetDynamicResource(VisualElement.StyleProperty, "LanguageIcon");

            var nameColumnWidth = new OnPlatform<GridLength>();
            nameColumnWidth.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "*" });
            nameColumnWidth.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "*" });

            var iconColumnWidth = new OnPlatform<GridLength>();
            iconColumnWidth.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "0" });
            iconColumnWidth.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "0" });

            var nameGrid = new Grid();
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            nameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = nameColumnWidth });
            nameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = iconColumnWidth });
            nameGrid.Children.Add(nameFrame);
            nameGrid.Children.Add(btnLanguageNameChange);

            var nameStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill
            };
            nameStack.Children.Add(nameGrid);

            BtnSave = new Button { Text = "Save" };
            BtnSave.SetDynamicResource(VisualElement.StyleProperty, "ThemeButton");
            BtnSave.Clicked += BtnSave_Clicked;

            BtnClose = new Button { Text = "Close" };
            BtnClose.SetDynamicResource(VisualElement.StyleProperty, "ThemeButton");
            BtnClose.Clicked += BtnClose_Clicked;

            var buttonStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0)
            };
            buttonStack.Children.Add(BtnSave);
            buttonStack.Children.Add(BtnClose);

            var editStack = new StackLayout
            {
                Padding = new Thickness(10),
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0)
            };
            editStack.Children.Add(lblMemberName);
            editStack.Children.Add(localNameLabel);
            editStack.Children.Add(nameStack);
            editStack.Children.Add(buttonStack);

            var editScroll = new ScrollView { Orientation = ScrollOrientation.Vertical, Content = editStack };

            AddEdit_Data = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                IsVisible = false,
                Content = editScroll
            };
            AbsoluteLayout.SetLayoutBounds(AddEdit_Data, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(AddEdit_Data, AbsoluteLayoutFlags.All);

            View_Maps = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(View_Maps, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(View_Maps, AbsoluteLayoutFlags.All);

            // Waiting overlay
            var waitingIndicator = new ActivityIndicator { IsRunning = true };
            waitingIndicator.SetDynamicResource(VisualElement.StyleProperty, "ThemeActivityIndicator");

            var waitingStack = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            waitingStack.Children.Add(waitingIndicator);

            overlay = new ContentView { IsVisible = false, Content = waitingStack };
            overlay.SetDynamicResource(VisualElement.StyleProperty, "ThemeOverlayWaiting");

            var rootLayout = new AbsoluteLayout();
            rootLayout.Children.Add(mainStack);
            rootLayout.Children.Add(AddEdit_Data);
            rootLayout.Children.Add(View_Maps);
            rootLayout.Children.Add(overlay);

            Content = rootLayout;
        }
    }
}
