/*
 * Builds a list page in code: a search bar, a filter button, a record-count label and a
 * pull-to-refresh list. An AbsoluteLayout stacks a hidden filter popup and a hidden waiting
 * overlay over that list. Later children draw on top. The filter button reveals the popup. The
 * pickers read ClsMarriageable, ClsMatstatus and MatrimonialCountry from the binding context.
 */
using Community.Controls;
using Community.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatriMonialList : ContentPage
    {
        private SearchBar SearchinListView;
        private Label RecordCount;
        /// <summary>
        /// IsRefreshing follows the binding context's IsBusy one way, so the pull-to-refresh
        /// spinner stops only when IsBusy turns false.
        /// </summary>
        private ListView ListDetail;
        /// <summary>
        /// Full-page translucent grey layer holding the filter form; added after the list, so it
        /// covers the list when visible.
        /// </summary>
        private ContentView View_Selection;
        private Grid StkViewFor;
        private CustomPicker PicViewFor;
        private Label MemberAge;
        private CustomPicker PicMatStatus;
        private MultiSelectionPicker PicCommunityArea;
        private MultiSelectionPicker PicCommunityGroup;
        private MultiSelectionPicker PicEducation_Type;
        private Label LBLAgeRange;
        /// <summary>
        /// Range 21 to 65, starting at 21.
        /// </summary>
        private Slider AgeRange;
        private Label LBLPreferredCountry;
        private CustomPicker PicCountry;
        private StackLayout STK_ResidentType;
        private MultiSelectionPicker PicResidentType;
        private Button BtnSearch;
        /// <summary>
        /// Added last, so when visible it covers both the list and the filter popup.
        /// </summary>
        private ContentView overlay;

        public MatriMonialList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every control field is assigned here, so the constructor must run this before any
        /// handler touches them.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetDynamicResource(StyleProperty, "ContBack");

            var rootLayout = new AbsoluteLayout();

            #region List area

            var mainStack = new StackLayout { Spacing = 0 };
            AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);

            SearchinListView = new SearchBar();
            SearchinListView.TextChanged += SearchinListView_TextChanged;
            SearchinListView.SetDynamicResource(StyleProperty, "ThemeSearchBar");
            mainStack.Children.Add(SearchinListView);

            var headerStack = new StackLayout();
            var headerGrid = new Grid();
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var filterStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetRow(filterStack, 0);
            Grid.SetColumn(filterStack, 0);

            var btnFilter = new ImageButton
            {
                Source = (ImageSource)((IMarkupExtension)new ImageFromResource { Source = "Community.Images.icon_filter.png" }).ProvideValue(null),
                WidthRequest = 28,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };
            btnFilter.Clicked += BtnFilter_Clicked;
            filterStack.Children.Add(btnFilter);
            headerGrid.Children.Add(filterStack);

            RecordCount = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0)
            };
            Grid.SetRow(RecordCount, 0);
            Grid.SetColumn(RecordCount, 1);
            RecordCount.SetDynamicResource(StyleProperty, "RowCounter");
            headerGrid.Children.Add(RecordCount);

            headerStack.Children.Add(headerGrid);
            mainStack.Children.Add(headerStack);

            ListDetail = new ListView
            {
                HeightRequest = 150,
                Margin = new Thickness(5, 5, 5, 0),
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            ListDetail.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            ListDetail.ItemSelected += ListDetail_ItemSelected;
            ListDetail.Refreshing += ListDetail_Refreshing;
            ListDetail.SetDynamicResource(StyleProperty, "ThemeListView");

            var itemTemplate = new DataTemplate();
            var templateLoader = new ld
            {
                parentValues = new object[] { itemTemplate, ListDetail, mainStack, rootLayout, this },
                root = this
            };
            ((IDataTemplate)itemTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
            ListDetail.ItemTemplate = itemTemplate;
            mainStack.Children.Add(ListDetail);

            rootLayout.Children.Add(mainStack);

            #endregion

            #region Filter popup

            View_Selection = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(View_Selection, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(View_Selection, AbsoluteLayoutFlags.All);

            var filterScroll = new ScrollView { Orientation = ScrollOrientation.Vertical };
            var filterPanel = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 10, 0)
            };

            StkViewFor = new Grid();
            StkViewFor.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            StkViewFor.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            StkViewFor.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8.5, GridUnitType.Star) });
            StkViewFor.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });

            var lblViewFor = new Label
            {
                Text = AppResources.Resources.MatrimonialCharacter,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(lblViewFor, 0);
            Grid.SetColumn(lblViewFor, 0);
            lblViewFor.SetDynamicResource(StyleProperty, "EntryLabel");
            StkViewFor.Children.Add(lblViewFor);

            var frameViewFor = new Frame();
            Grid.SetRow(frameViewFor, 1);
            Grid.SetColumn(frameViewFor, 0);
            frameViewFor.SetDynamicResource(StyleProperty, "EditorFrame");
            PicViewFor = new CustomPicker();
            PicViewFor.SetBinding(Picker.ItemsSourceProperty, new Binding("ClsMarriageable"));
            PicViewFor.ItemDisplayBinding = new Binding("membername");
            PicViewFor.SetDynamicResource(StyleProperty, "ObjPicker");
            PicViewFor.SelectedIndexChanged += PicViewFor_SelectedIndexChanged;
            frameViewFor.Content = PicViewFor;
            StkViewFor.Children.Add(frameViewFor);

            var lblAge = new Label
            {
                Text = AppResources.Resources.Age,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(lblAge, 0);
            Grid.SetColumn(lblAge, 1);
            lblAge.SetDynamicResource(StyleProperty, "EntryLabel");
            StkViewFor.Children.Add(lblAge);

            MemberAge = new Label();
            Grid.SetRow(MemberAge, 1);
            Grid.SetColumn(MemberAge, 1);
            MemberAge.SetDynamicResource(StyleProperty, "EntryLabel");
            MemberAge.VerticalTextAlignment = TextAlignment.Center;
            StkViewFor.Children.Add(MemberAge);

            filterPanel.Children.Add(StkViewFor);

            var statusGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 5)
            };
            statusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });

            var matStatusStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(matStatusStack, 0);
            Grid.SetColumn(matStatusStack, 0);
            var lblMatStatus = new Label
            {
                Text = AppResources.Resources.MaritalStatus,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            lblMatStatus.SetDynamicResource(StyleProperty, "EntryLabel");
            matStatusStack.Children.Add(lblMatStatus);
            var frameMatStatus = new Frame();
            frameMatStatus.SetDynamicResource(StyleProperty, "EditorFrame");
            PicMatStatus = new CustomPicker();
            PicMatStatus.SetBinding(Picker.ItemsSourceProperty, new Binding("ClsMatstatus"));
            PicMatStatus.ItemDisplayBinding = new Binding("statusname");
            PicMatStatus.SetDynamicResource(StyleProperty, "ObjPicker");
            frameMatStatus.Content = PicMatStatus;
            matStatusStack.Children.Add(frameMatStatus);
            statusGrid.Children.Add(matStatusStack);

            var areaStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(areaStack, 0);
            Grid.SetColumn(areaStack, 1);
            var lblArea = new Label
            {
                Text = AppResources.Resources.CommunityArea,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            lblArea.SetDynamicResource(StyleProperty, "EntryLabel");
            areaStack.Children.Add(lblArea);
            var frameArea = new Frame();
            frameArea.SetDynamicResource(StyleProperty, "EditorFrame");
            PicCommunityArea = new MultiSelectionPicker();
            PicCommunityArea.SetDynamicResource(StyleProperty, "ObjEntry");
            PicCommunityArea.SetValue(MultiSelectionPicker.AllowEmptyProperty, false);
            PicCommunityArea.TextChanged += PicCommunityArea_TextChanged;
            frameArea.Content = PicCommunityArea;
            areaStack.Children.Add(frameArea);
            statusGrid.Children.Add(areaStack);

            filterPanel.Children.Add(statusGrid);

            var groupStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill
            };
            var lblGroup = new Label
            {
                Text = AppResources.Resources.Community,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            lblGroup.SetDynamicResource(StyleProperty, "EntryLabel");
            groupStack.Children.Add(lblGroup);
            var frameGroup = new Frame();
            frameGroup.SetDynamicResource(StyleProperty, "EditorFrame");
            PicCommunityGroup = new MultiSelectionPicker();
            PicCommunityGroup.SetDynamicResource(StyleProperty, "ObjEntry");
            PicCommunityGroup.SetValue(MultiSelectionPicker.AllowEmptyProperty, false);
            frameGroup.Content = PicCommunityGroup;
            groupStack.Children.Add(frameGroup);
            filterPanel.Children.Add(groupStack);

            var educationStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill
            };
            var lblEducation = new Label
            {
                Text = AppResources.Resources.Education,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            lblEducation.SetDynamicResource(StyleProperty, "EntryLabel");
            educationStack.Children.Add(lblEducation);
            var frameEducation = new Frame();
            frameEducation.SetDynamicResource(StyleProperty, "EditorFrame");
            PicEducation_Type = new MultiSelectionPicker();
            PicEducation_Type.SetDynamicResource(StyleProperty, "ObjEntry");
            PicEducation_Type.SetValue(MultiSelectionPicker.AllowEmptyProperty, false);
            frameEducation.Content = PicEducation_Type;
            educationStack.Children.Add(frameEducation);
            filterPanel.Children.Add(educationStack);

            var ageTitleStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                HorizontalOptions = LayoutOptions.Start
            };
            var lblAgeTitle = new Label
            {
                Text = AppResources.Resources.Age,
                HorizontalOptions = LayoutOptions.Start
            };
            lblAgeTitle.SetDynamicResource(StyleProperty, "EntryLabel");
            ageTitleStack.Children.Add(lblAgeTitle);
            LBLAgeRange = new Label();
            LBLAgeRange.SetDynamicResource(StyleProperty, "LabelTitleBold");
            ageTitleStack.Children.Add(LBLAgeRange);
            filterPanel.Children.Add(ageTitleStack);

            var ageSliderStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 0, 5, 0)
            };
            AgeRange = new Slider
            {
                Value = 21,
                Maximum = 65,
                Minimum = 21
            };
            AgeRange.ValueChanged += AgeRange_ValueChanged;
            AgeRange.MinimumTrackColor = Color.DarkBlue;
            AgeRange.MaximumTrackColor = Color.DarkBlue;
            AgeRange.ThumbColor = Color.DarkBlue;
            ageSliderStack.Children.Add(AgeRange);
            filterPanel.Children.Add(ageSliderStack);

            var countryTitleStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                Margin = new Thickness(0, 10, 0, 0)
            };
            var lblCountry = new Label
            {
                Text = AppResources.Resources.MatrimonialPreferredCountry,
                HorizontalOptions = LayoutOptions.Start
            };
            lblCountry.SetDynamicResource(StyleProperty, "EntryLabel");
            countryTitleStack.Children.Add(lblCountry);
            LBLPreferredCountry = new Label { HorizontalOptions = LayoutOptions.Start };
            LBLPreferredCountry.SetDynamicResource(StyleProperty, "EntryLabel");
            countryTitleStack.Children.Add(LBLPreferredCountry);
            filterPanel.Children.Add(countryTitleStack);

            var frameCountry = new Frame();
            frameCountry.SetDynamicResource(StyleProperty, "EditorFrame");
            PicCountry = new CustomPicker();
            PicCountry.SetBinding(Picker.ItemsSourceProperty, new Binding("MatrimonialCountry"));
            PicCountry.ItemDisplayBinding = new Binding("country");
            PicCountry.SetDynamicResource(StyleProperty, "ObjPicker");
            frameCountry.Content = PicCountry;
            filterPanel.Children.Add(frameCountry);

            STK_ResidentType = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 2,
                Margin = new Thickness(0, 10, 0, 0),
                IsVisible = true
            };
            var lblResidentType = new Label
            {
                Text = AppResources.Resources.ResidentType,
                HorizontalOptions = LayoutOptions.Start
            };
            lblResidentType.SetDynamicResource(StyleProperty, "EntryLabel");
            STK_ResidentType.Children.Add(lblResidentType);
            var frameResidentType = new Frame();
            frameResidentType.SetDynamicResource(StyleProperty, "EditorFrame");
            PicResidentType = new MultiSelectionPicker();
            PicResidentType.SetDynamicResource(StyleProperty, "ObjEntry");
            PicResidentType.SetValue(MultiSelectionPicker.AllowEmptyProperty, false);
            frameResidentType.Content = PicResidentType;
            STK_ResidentType.Children.Add(frameResidentType);
            filterPanel.Children.Add(STK_ResidentType);

            BtnSearch = new Button
            {
                Text = AppResources.Resources.BTNSearch,
                Margin = new Thickness(0, 20, 0, 0)
            };
            BtnSearch.Clicked += BtnFilterSearch_Clicked;
            BtnSearch.SetDynamicResource(StyleProperty, "ThemeButton");
            BtnSearch.CornerRadius = 10;
            filterPanel.Children.Add(BtnSearch);

            filterScroll.Content = filterPanel;
            View_Selection.Content = filterScroll;
            rootLayout.Children.Add(View_Selection);

            #endregion

            #region Waiting overlay

            overlay = new ContentView { IsVisible = false };
            overlay.SetDynamicResource(StyleProperty, "ThemeOverlayWaiting");
            var waitingStack = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var activityIndicator = new ActivityIndicator { IsRunning = true };
            activityIndicator.SetDynamicResource(StyleProperty, "ThemeActivityIndicator");
            waitingStack.Children.Add(activityIndicator);
            overlay.Content = waitingStack;
            rootLayout.Children.Add(overlay);

            #endregion

            Content = rootLayout;
        }

        #region Search In ListView

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        #endregion

        #region Filter popup open

        private void BtnFilter_Clicked(object sender, EventArgs e)
        {
            // Only reveals the popup; the filter controls keep their previous values.
            View_Selection.IsVisible = true;
        }

        #endregion

        #region List View Item Selected Event
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }
        #endregion

        #region List View Refreshing Event
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {

        }
        #endregion

        #region Filter For From/Too Event

        private void PicViewFor_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        #endregion

        #region Filter Community Picker Events

        private void PicCommunityArea_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        #endregion

        #region Filter Range Slider Change Event
        
        /// <summary>
        /// Static, so the value is shared by every instance of this page.
        /// </summary>
        public static double startLine = 20;
        public static double startLine1 = 20;
        private void AgeRange_ValueChanged(object sender, ValueChangedEventArgs e)
        {

        }

        #endregion

        #region Filter Search For Button Clicked Event

        private void BtnFilterSearch_Clicked(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
