/*
 * Builds, in code, a page where the user picks a date, loads location records for that date and
 * views them in a list grouped by communityid. The search button and list selection each call
 * HomeViewModel.GetLocationFromGoogle on a BackgroundWorker while a waiting overlay covers the
 * page. When that work completes, they reset the shared GeoLocationRecordsModel.Instance record
 * and rebuild the list through SearchList. Pull-to-refresh does the same reset and rebuild without
 * fetching. The map panel is created hidden.
 */
using System;
using System.ComponentModel;
using Community.Controls;
using Community.Models;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeoLocationRecords : ContentPage
    {
        #region OBJECT DATA
        private StackLayout STK_SearchDate;
        private CustomDatePicker PicDate;
        private Label RowCounts;
        private ListView ListDetail;
        private ContentView View_Maps;
        /// <summary>
        /// Shown while a background fetch runs, and hidden when the fetch completes or fails to
        /// start.
        /// </summary>
        private ContentView overlay;
        #endregion

        #region CONSTRUCTOR
        public GeoLocationRecords()
        {
            InitializeComponent();
        }
        #endregion

        #region LAYOUT
        /// <summary>
        /// The root AbsoluteLayout gets its children in this order: main content, map panel,
        /// overlay. A later child draws over earlier ones, so the overlay, added last, covers
        /// everything when visible.
        /// </summary>
        void InitializeComponent()
        {
            this.SetDynamicResource(StyleProperty, "ContBack");

            PicDate = new CustomDatePicker
            {
                Format = "dd-MMM-yyyy"
            };
            PicDate.SetDynamicResource(StyleProperty, "ObjDatePicker");

            var frameDate = new Frame
            {
                Content = PicDate
            };
            frameDate.SetDynamicResource(StyleProperty, "EditorFrame");

            var buttonSearch = new ImageButton
            {
                Source = (ImageSource)((IMarkupExtension)new ImageFromResource { Source = "Community.Images.icon_dashboard_search.png" }).ProvideValue(null),
                WidthRequest = 32,
                HeightRequest = 32,
                BackgroundColor = Color.Transparent
            };
            buttonSearch.Clicked += ImageButton_Clicked;

            STK_SearchDate = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 1,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(STK_SearchDate, 0);
            STK_SearchDate.Children.Add(frameDate);
            STK_SearchDate.Children.Add(buttonSearch);

            var gridSearch = new Grid();
            gridSearch.SetDynamicResource(BackgroundColorProperty, "SearchBackground");
            gridSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridSearch.Children.Add(STK_SearchDate);

            RowCounts = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0)
            };
            RowCounts.SetDynamicResource(StyleProperty, "RowCounter");

            ListDetail = new ListView
            {
                HeightRequest = 150,
                Margin = new Thickness(5),
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                IsGroupingEnabled = true,
                GroupDisplayBinding = new Binding("communityid"),
                GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate),
                ItemTemplate = new DataTemplate(LoadItemTemplate)
            };
            ListDetail.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
            ListDetail.ItemSelected += ListDetail_ItemSelected;
            ListDetail.Refreshing += ListDetail_Refreshing;
            ListDetail.SetDynamicResource(StyleProperty, "ThemeListView");

            var stackMain = new StackLayout
            {
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(stackMain, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(stackMain, AbsoluteLayoutFlags.All);
            stackMain.Children.Add(gridSearch);
            stackMain.Children.Add(RowCounts);
            stackMain.Children.Add(ListDetail);

            View_Maps = new ContentView
            {
                BackgroundColor = Color.FromHex("#C0808080"),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(View_Maps, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(View_Maps, AbsoluteLayoutFlags.All);

            var indicator = new ActivityIndicator
            {
                IsRunning = true
            };
            indicator.SetDynamicResource(StyleProperty, "ThemeActivityIndicator");

            var stackWaiting = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            stackWaiting.Children.Add(indicator);

            overlay = new ContentView
            {
                IsVisible = false,
                Content = stackWaiting
            };
            overlay.SetDynamicResource(StyleProperty, "ThemeOverlayWaiting");

            var layoutRoot = new AbsoluteLayout();
            layoutRoot.Children.Add(stackMain);
            layoutRoot.Children.Add(View_Maps);
            layoutRoot.Children.Add(overlay);

            Content = layoutRoot;
        }
        #endregion

        #region LOAD DATA
        protected override async void OnAppearing()
        {
            if(string.IsNullOrEmpty(PicDate.Date.ToString()))
            {
                PicDate.Date = ServerDateTime.GetNow();
            }
            this.SearchList();
            BindingContext = ViewModel = new GeoLocationRecordsModel();
            base.OnAppearing();
        }

        /// <summary>
        /// Reads DataList from the shared instance. When DataList is null the count falls back to
        /// 0, showing "Search results found: 0 rows" and an empty list.
        /// </summary>
        void SearchList()
        {
            RowCounts.Text = string.Format("Search results found: {0} rows", GeoLocationRecordsModel.Instance.DataList?.Count ?? 0);
            // Clearing ItemsSource first makes the ListView drop its old rows, even when DataList
            // returns the same list object.
            ListDetail.ItemsSource = null;
            if (GeoLocationRecordsModel.Instance.DataList != null)
            {
                ListDetail.ItemsSource = GeoLocationRecordsModel.Instance.DataList;
            }
        }
        #endregion

        #region CLICK EVENT -> IMAGE
        void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (s, event_thread) =>
                {
                    HomeViewModel.GetLocationFromGoogle(this.PicDate.Date);
                };
                // The catch below only sees errors from creating or starting the worker. An
                // exception inside DoWork goes to this completed handler through its event args.
                worker.RunWorkerCompleted += async (s, event_thread) =>
                {
                    overlay.IsVisible = false;
                    GeoLocationRecordsModel.Instance.ResetRecord();
                    this.SearchList();
                };
                worker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                var logs = new LogErrorsModel(ex);
            }
        }
        #endregion

        #region CLICK EVENT -> ITEM LIST
        void ListDetail_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // A null selection arrives when the selection is cleared, so there is nothing to load.
            if (e.SelectedItem == null)
            {
                return;
            }
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    overlay.IsVisible = true;
                    GeoLocationModel obj = e.SelectedItem as GeoLocationModel;
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (s, event_thread) =>
                    {
                        // Fetches for the selected record's new_datetime_track instead of the
                        // picker's date.
                        HomeViewModel.GetLocationFromGoogle(obj.new_datetime_track);
                    };
                    worker.RunWorkerCompleted += async (s, event_thread) =>
                    {
                        GeoLocationRecordsModel.Instance.ResetRecord();
                        this.SearchList();
                        overlay.IsVisible = false;
                    };
                    worker.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    overlay.IsVisible = false;
                    var log = new LogErrorsModel(ex);
                }
            }
            else
            {
                Application.Current.MainPage.DisplayToastAsync("Please check your internet access!!");
            }
        }
        #endregion

        #region PULL TO REFRESH
        async void ListDetail_Refreshing(System.Object sender, EventArgs e)
        {
            GeoLocationRecordsModel.Instance.ResetRecord();
            this.SearchList();
            // Stops the pull spinner, because this handler runs synchronously.
            ListDetail.IsRefreshing = false;
        }
        #endregion
    }
}
