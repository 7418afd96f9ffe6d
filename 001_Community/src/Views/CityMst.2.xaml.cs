/*
 * Builds a city master page entirely in code and drives it through a CityMstViewModel set as the
 * binding context. The page shows a searchable city list grouped by CountryCode, with a floating
 * add button. It also has overlay panels for adding or editing a city and for editing city info.
 * Taps, searches and refreshes update the view model and switch which panels are visible. After a
 * successful save or delete, the page resets the view model, closes the form, reloads the master
 * list and then shows the returned message.
 */
using Community.AppResources;
using Community.Controls;
using Community.Models;
using Community.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CityMst : ContentPage
    {
        /// <summary>
        /// The controls and their bindings are created first. Assigning the view model afterwards
        /// passes it down to every child, which attaches bindings such as ClassCountry and IsBusy.
        /// </summary>
        public CityMst()
        {
            InitializeComponent();

            BindingContext = new CityMstViewModel();
        }

        /// <summary>
        /// Children added later to the AbsoluteLayout draw on top. The order list, add button, edit
        /// panel, info panel and busy overlay therefore puts each full-screen panel above the list
        /// when it is shown.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(StyleProperty, "ContBack");

            var rootLayout = new AbsoluteLayout();

            var mainLayout = new StackLayout { Spacing = 0 };
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);

            SearchinListView = new SearchBar { Placeholder = "Search" };
            SearchinListView.TextChanged += SearchinListView_TextChanged;
            SearchinListView.SetDynamicResource(StyleProperty, "ThemeSearchBar");
            mainLayout.Children.Add(SearchinListView);

            RowCounts = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0)
            };
            RowCounts.SetDynamicResource(StyleProperty, "LabelTextStyle1");
            mainLayout.Children.Add(RowCounts);

            ListDetail = new ListView
            {
                HeightRequest = 150,
                Margin = new Thickness(5),
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                IsGroupingEnabled = true,
                GroupDisplayBinding = new Binding("CountryCode")
            };
            ListDetail.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
            ListDetail.ItemSelected += ListDetail_ItemSelected;
            ListDetail.Refreshing += ListDetail_Refreshing;
            ListDetail.SetDynamicResource(StyleProperty, "ThemeListView");

            var groupHeaderLoader = new cy { root = this };
            var groupHeaderTemplate = new DataTemplate(groupHeaderLoader.LoadDataTemplate);
            groupHeaderLoader.parentValues = new object[] { groupHeaderTemplate, ListDetail, mainLayout, rootLayout, this };
            ListDetail.GroupHeaderTemplate = groupHeaderTemplate;

            var itemLoader = new CityCellTemplate { root = this };
            var itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] { itemTemplate, ListDetail, mainLayout, rootLayout, this };
            ListDetail.ItemTemplate = itemTemplate;

            mainLayout.Children.Add(ListDetail);
            rootLayout.Children.Add(mainLayout);

            FloatingActionButton = new StackLayout { IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(FloatingActionButton, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(FloatingActionButton, new Rectangle(0.95, 1.75, 0.18, 0.5));
            var addButton = new Button
            {
                ImageSource = "icon_add.png",
                BorderColor = Color.Transparent,
                BackgroundColor = Color.Transparent
            };
            addButton.Clicked += FloatingActionButton_Clicked;
            FloatingActionButton.Children.Add(addButton);
            rootLayout.Children.Add(FloatingActionButton);

            AddEdit_Data = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(AddEdit_Data, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(AddEdit_Data, AbsoluteLayoutFlags.All);

            var editScroll = new ScrollView { Orientation = ScrollOrientation.Vertical };
            var editLayout = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0)
            };

            var countryStateGrid = new Grid();
            countryStateGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            countryStateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            countryStateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var countryLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(countryLayout, 0);
            Grid.SetColumn(countryLayout, 0);
            var countryLabelLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5 };
            var countryLabel = new Label { Text = "Country" };
            countryLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            countryLabelLayout.Children.Add(countryLabel);
            LBLCountryCode = new Label();
            LBLCountryCode.SetDynamicResource(StyleProperty, "EntryLabel");
            countryLabelLayout.Children.Add(LBLCountryCode);
            countryLayout.Children.Add(countryLabelLayout);
            var countryFrame = new Frame();
            countryFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            country = new CustomPicker();
            country.SetDynamicResource(StyleProperty, "ObjPicker");
            country.SetBinding(Picker.ItemsSourceProperty, "ClassCountry");
            country.ItemDisplayBinding = new Binding("country");
            country.SelectedIndexChanged += country_SelectedIndexChanged;
            countryFrame.Content = country;
            countryLayout.Children.Add(countryFrame);
            countryStateGrid.Children.Add(countryLayout);

            var stateLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(stateLayout, 0);
            Grid.SetColumn(stateLayout, 1);
            var stateLabel = new Label { Text = "State" };
            stateLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            stateLayout.Children.Add(stateLabel);
            var stateFrame = new Frame();
            stateFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            statename = new CustomEntry
            {
                Placeholder = "e.g. ગુજરાત",
                Keyboard = Keyboard.Default
            };
            statename.SetDynamicResource(StyleProperty, "ObjEntry");
            stateFrame.Content = statename;
            stateLayout.Children.Add(stateFrame);
            countryStateGrid.Children.Add(stateLayout);
            editLayout.Children.Add(countryStateGrid);

            var cityNameLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 20 };
            var cityNameLabel = new Label
            {
                Text = "City Name",
                HorizontalOptions = LayoutOptions.Start
            };
            cityNameLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            cityNameLabel.VerticalOptions = LayoutOptions.Center;
            cityNameLayout.Children.Add(cityNameLabel);
            BtnCityInfo = new ImageButton
            {
                Source = "icon_info.png",
                WidthRequest = 24,
                HeightRequest = 24
            };
            BtnCityInfo.Clicked += BtnCityInfo_Clicked;
            cityNameLayout.Children.Add(BtnCityInfo);
            editLayout.Children.Add(cityNameLayout);

            var cityNameFrame = new Frame();
            cityNameFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            cityname = new CustomEntry
            {
                Placeholder = "e.g. વડોદરા",
                Keyboard = Keyboard.Default
            };
            cityname.SetDynamicResource(StyleProperty, "ObjEntry");
            cityNameFrame.Content = cityname;
            editLayout.Children.Add(cityNameFrame);

            var codeGrid = new Grid { IsVisible = false };
            codeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            codeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            codeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var countryCodeLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(countryCodeLayout, 0);
            Grid.SetColumn(countryCodeLayout, 0);
            var countryCodeLabel = new Label { Text = "Country Code" };
            countryCodeLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            countryCodeLayout.Children.Add(countryCodeLabel);
            var countryCodeFrame = new Frame();
            countryCodeFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            countrycode = new CustomEntry
            {
                Placeholder = "e.g. 91",
                Keyboard = Keyboard.Numeric,
                MaxLength = 3
            };
            countrycode.SetDynamicResource(StyleProperty, "ObjEntry");
            countryCodeFrame.Content = countrycode;
            countryCodeLayout.Children.Add(countryCodeFrame);
            codeGrid.Children.Add(countryCodeLayout);

            var mobileDigitLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(mobileDigitLayout, 0);
            Grid.SetColumn(mobileDigitLayout, 1);
            var mobileDigitLabel = new Label { Text = "No of Digit in Mobile #" };
            Grid.SetRow(mobileDigitLabel, 0);
            Grid.SetColumn(mobileDigitLabel, 1);
            mobileDigitLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            mobileDigitLayout.Children.Add(mobileDigitLabel);
            var mobileDigitFrame = new Frame();
            Grid.SetRow(mobileDigitFrame, 1);
            Grid.SetColumn(mobileDigitFrame, 1);
            mobileDigitFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            mobiledigit = new Entry
            {
                Placeholder = "10",
                Keyboard = Keyboard.Numeric,
                MaxLength = 2
            };
            mobiledigit.SetDynamicResource(StyleProperty, "ObjEntry");
            mobileDigitFrame.Content = mobiledigit;
            mobileDigitLayout.Children.Add(mobileDigitFrame);
            codeGrid.Children.Add(mobileDigitLayout);
            editLayout.Children.Add(codeGrid);

            var flagGrid = new Grid();
            flagGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            flagGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            flagGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            flagGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            flagGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });

            var nativeLabel = new Label { Text = "Native" };
            Grid.SetRow(nativeLabel, 0);
            Grid.SetColumn(nativeLabel, 0);
            nativeLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            nativeLabel.VerticalTextAlignment = TextAlignment.Center;
            flagGrid.Children.Add(nativeLabel);
            isNative = new Switch { IsEnabled = false };
            Grid.SetRow(isNative, 0);
            Grid.SetColumn(isNative, 1);
            flagGrid.Children.Add(isNative);

            var residentLabel = new Label { Text = "Resident" };
            Grid.SetRow(residentLabel, 1);
            Grid.SetColumn(residentLabel, 0);
            residentLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            residentLabel.VerticalTextAlignment = TextAlignment.Center;
            flagGrid.Children.Add(residentLabel);
            isResident = new Switch();
            Grid.SetRow(isResident, 1);
            Grid.SetColumn(isResident, 1);
            flagGrid.Children.Add(isResident);

            var signupLabel = new Label { Text = "Sign Up City" };
            Grid.SetRow(signupLabel, 2);
            Grid.SetColumn(signupLabel, 0);
            signupLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            signupLabel.VerticalTextAlignment = TextAlignment.Center;
            flagGrid.Children.Add(signupLabel);
            isSignup = new Switch();
            Grid.SetRow(isSignup, 2);
            Grid.SetColumn(isSignup, 1);
            flagGrid.Children.Add(isSignup);
            editLayout.Children.Add(flagGrid);

            var buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0)
            };
            BtnSave = new Button { Text = AppResources.Resources.BTNSave };
            BtnSave.Clicked += BtnSave_Clicked;
            buttonLayout.Children.Add(BtnSave);
            BtnDelete = new Button { Text = AppResources.Resources.BTNDelete };
            BtnDelete.Clicked += BtnDelete_Clicked;
            BtnDelete.IsVisible = false;
            buttonLayout.Children.Add(BtnDelete);
            BtnClose = new Button { Text = AppResources.Resources.BTNClose };
            BtnClose.Clicked += BtnClose_Clicked;
            buttonLayout.Children.Add(BtnClose);
            editLayout.Children.Add(buttonLayout);

            editScroll.Content = editLayout;
            AddEdit_Data.Content = editScroll;
            rootLayout.Children.Add(AddEdit_Data);

            View_CityInfo = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(View_CityInfo, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(View_CityInfo, AbsoluteLayoutFlags.All);
            var cityInfoScroll = new ScrollView { Orientation = ScrollOrientation.Vertical };
            var cityInfoLayout = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0)
            };
            var cityInfoFrame = new Frame();
            cityInfoFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            txtcityinfo = new CustomEditor
            {
                Keyboard = Keyboard.Default,
                HeightRequest = 400
            };
            txtcityinfo.SetDynamicResource(StyleProperty, "ObjEdit");
            cityInfoFrame.Content = txtcityinfo;
            cityInfoLayout.Children.Add(cityInfoFrame);
            BtnOkCityInfo = new Button { Text = "Ok" };
            BtnOkCityInfo.SetDynamicResource(StyleProperty, "ThemeButton");
            BtnOkCityInfo.HorizontalOptions = LayoutOptions.Center;
            BtnOkCityInfo.VerticalOptions = LayoutOptions.End;
            BtnOkCityInfo.Clicked += BtnOkCityInfo_Clicked;
            cityInfoLayout.Children.Add(BtnOkCityInfo);
            cityInfoScroll.Content = cityInfoLayout;
            View_CityInfo.Content = cityInfoScroll;
            rootLayout.Children.Add(View_CityInfo);

            overlay = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(overlay, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
            var busyLayout = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            busyLayout.Children.Add(new ActivityIndicator
            {
                Color = Color.Blue,
                IsRunning = true
            });
            overlay.Content = busyLayout;
            rootLayout.Children.Add(overlay);

            Content = rootLayout;
        }

        /// <summary>
        /// Reloads only when the view model is neither busy nor blocking refresh. IsRefreshing is
        /// cleared on every path so the pull spinner stops even when no reload happens.
        /// </summary>
        async void ListDetail_Refreshing(object sender, EventArgs e)
        {
            if (ListDetail.BindingContext != null)
            {
                var viewModel = (CityMstViewModel)BindingContext;
                if (!viewModel.IsBusy && viewModel.IsRefresh)
                {
                    await viewModel.LoadData(CrudType.Master);
                }
            }
            ListDetail.IsRefreshing = false;
        }
        /// <summary>
        /// Clearing SelectedItem lets the same row be tapped again. It also raises this event again
        /// with a null item, which the null check ignores.
        /// </summary>
        async void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as CityEntry;
            if (item != null)
            {
                var viewModel = (CityMstViewModel)BindingContext;

                viewModel.LoadById(item.CityId);

                AddEdit_Data.IsVisible = true;
                FloatingActionButton.IsVisible = false;
                ListDetail.SelectedItem = null;

            }
        }

        /// <summary>
        /// Resets the view model before hiding the form so the next opening starts without the old
        /// values.
        /// </summary>
        void BtnClose_Clicked(object sender, EventArgs e)
        {
            var viewModel = (CityMstViewModel)BindingContext;
            viewModel.Reset();

            AddEdit_Data.IsVisible = false;
            FloatingActionButton.IsVisible = true;
        }
        /// <summary>
        /// The picker's displayed country text is copied into CountryName before saving. A
        /// ReturnType of 0 takes the success path, any other value shows the returned message, and
        /// a null result shows a generic message.
        /// </summary>
        async void BtnSave_Clicked(object sender, EventArgs e)
        {
            var viewModel = (CityMstViewModel)BindingContext;
            // SelectedIndex is -1 when no country is chosen, which leaves CountryName unchanged.
            if (country.SelectedIndex != -1)
                viewModel.CountryName = country.Items[country.SelectedIndex];
            var data = await viewModel.SaveData();

            if (data != null && data.ReturnType == 0)
            {
                viewModel.Reset();

                AddEdit_Data.IsVisible = false;
                FloatingActionButton.IsVisible = true;

                await viewModel.LoadData(CrudType.Master);

                await DisplayAlert(Label_Resource.DisplayAlertTitle, data.ReturnMessage, Label_Resource.DisplayAlertOkButtonText);
            }
            else
            {
                if (data != null)
                    await DisplayAlert(Label_Resource.DisplayAlertTitle, data.ReturnMessage, Label_Resource.DisplayAlertOkButtonText);
                else
                    await DisplayAlert(Label_Resource.DisplayAlertTitle, "Opps, something wrong.", Label_Resource.DisplayAlertOkButtonText);
            }
        }
        /// <summary>
        /// Follows the same success and failure handling as saving: ReturnType 0 closes the form
        /// and reloads, otherwise a message is shown.
        /// </summary>
        async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            var viewModel = (CityMstViewModel)BindingContext;
            var data = await viewModel.DeleteData();

            if (data != null && data.ReturnType == 0)
            {
                viewModel.Reset();

                AddEdit_Data.IsVisible = false;
                FloatingActionButton.IsVisible = true;

                await viewModel.LoadData(CrudType.Master);

                await DisplayAlert(Label_Resource.DisplayAlertTitle, data.ReturnMessage, Label_Resource.DisplayAlertOkButtonText);
            }
            else
            {
                if (data != null)
                    await DisplayAlert(Label_Resource.DisplayAlertTitle, data.ReturnMessage, Label_Resource.DisplayAlertOkButtonText);
                else
                    await DisplayAlert(Label_Resource.DisplayAlertTitle, "Opps, something wrong.", Label_Resource.DisplayAlertOkButtonText);
            }
        }
        /// <summary>
        /// The form is shown first, then the view model loads the data for creating a new city.
        /// </summary>
        async void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = true;
            FloatingActionButton.IsVisible = false;
            var viewModel = (CityMstViewModel)BindingContext;

            await viewModel.LoadData(CrudType.Create);
        }

        /// <summary>
        /// The picker index is used as a position in ClassCountry.Country to find the CountryId.
        /// </summary>
        void country_SelectedIndexChanged(object sender, EventArgs e)
        {
            var cityMstViewModel = (CityMstViewModel)BindingContext;
            var country = (Picker)sender;
            int selectedIndex = country.SelectedIndex;

            if (selectedIndex != -1)
            {
                cityMstViewModel.CountryId = cityMstViewModel.ClassCountry.Country[selectedIndex].CountryId;
            }
        }

        /// <summary>
        /// Each keystroke stores the trimmed text and filters the list again.
        /// </summary>
        void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = (CityMstViewModel)BindingContext;
            // A null Text, which the search bar can report when it is cleared, is treated as empty.
            viewModel.Search = (SearchinListView.Text ?? string.Empty).Trim();
            viewModel.LoadSearchText();
        }

        #region BtnCityInfo   
        /// <summary>
        /// Only toggles the info panel, whose editor keeps its text between openings.
        /// </summary>
        void BtnCityInfo_Clicked(object sender, EventArgs e)
        {
            View_CityInfo.IsVisible = true;
        }
        void BtnOkCityInfo_Clicked(object sender, EventArgs e)
        {
            View_CityInfo.IsVisible = false;
        }
        #endregion
    }
}
