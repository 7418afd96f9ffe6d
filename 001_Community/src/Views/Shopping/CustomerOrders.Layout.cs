/*
 * Builds the page in code by stacking an order list, a hidden order-detail popup with three amount
 * rows, and a hidden waiting overlay in one absolute layout.
 */
using Community.Controls;
using Community.Models;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Community.Views.Shopping
{
    public partial class CustomerOrders : ContentPage
    {
        private Label RowCounts;
        private ListView ListDetail;
        private ContentView AddEdit_Data;
        private Image Img_Close;
        private ListView ListDetailView;
        private Label LBLGrossAmount;
        private Label LBLDeliveryCharges;
        private Label LBLNetAmount;
        private ContentView overlay;

        /// <summary>
        /// Later children of the absolute layout draw on top, so the overlay covers the popup and
        /// the popup covers the list.
        /// </summary>
        private void InitializeComponent()
        {
            RowCounts = new Label();
            ListDetail = new ListView();
            AddEdit_Data = new ContentView();
            Img_Close = new Image();
            ListDetailView = new ListView();
            LBLGrossAmount = new Label();
            LBLDeliveryCharges = new Label();
            LBLNetAmount = new Label();
            overlay = new ContentView();

            NameScope.SetNameScope(this, new global::Xamarin.Forms.Internals.NameScope());
            NameScope.GetNameScope(this).RegisterName("RowCounts", RowCounts);
            if (RowCounts.StyleId == null)
                RowCounts.StyleId = "RowCounts";
            NameScope.GetNameScope(this).RegisterName("ListDetail", ListDetail);
            if (ListDetail.StyleId == null)
                ListDetail.StyleId = "ListDetail";
            NameScope.GetNameScope(this).RegisterName("AddEdit_Data", AddEdit_Data);
            if (AddEdit_Data.StyleId == null)
                AddEdit_Data.StyleId = "AddEdit_Data";
            NameScope.GetNameScope(this).RegisterName("Img_Close", Img_Close);
            if (Img_Close.StyleId == null)
                Img_Close.StyleId = "Img_Close";
            NameScope.GetNameScope(this).RegisterName("ListDetailView", ListDetailView);
            if (ListDetailView.StyleId == null)
                ListDetailView.StyleId = "ListDetailView";
            NameScope.GetNameScope(this).RegisterName("LBLGrossAmount", LBLGrossAmount);
            if (LBLGrossAmount.StyleId == null)
                LBLGrossAmount.StyleId = "LBLGrossAmount";
            NameScope.GetNameScope(this).RegisterName("LBLDeliveryCharges", LBLDeliveryCharges);
            if (LBLDeliveryCharges.StyleId == null)
                LBLDeliveryCharges.StyleId = "LBLDeliveryCharges";
            NameScope.GetNameScope(this).RegisterName("LBLNetAmount", LBLNetAmount);
            if (LBLNetAmount.StyleId == null)
                LBLNetAmount.StyleId = "LBLNetAmount";
            NameScope.GetNameScope(this).RegisterName("overlay", overlay);
            if (overlay.StyleId == null)
                overlay.StyleId = "overlay";

            SetDynamicResource(StyleProperty, "ContBack");

            var rootLayout = new AbsoluteLayout();

            // Order list
            var listLayout = new StackLayout { Spacing = 0 };
            AbsoluteLayout.SetLayoutBounds(listLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(listLayout, AbsoluteLayoutFlags.All);

            RowCounts.HorizontalOptions = LayoutOptions.End;
            RowCounts.Margin = new Thickness(0, 0, 10, 0);
            RowCounts.SetDynamicResource(StyleProperty, "RowCounter");
            listLayout.Children.Add(RowCounts);

            ListDetail.HeightRequest = 150;
            ListDetail.Margin = new Thickness(5, 5, 5, 5);
            ListDetail.ItemSelected += ListDetail_ItemSelected;
            ListDetail.HasUnevenRows = true;
            ListDetail.SeparatorVisibility = SeparatorVisibility.None;
            ListDetail.SetDynamicResource(StyleProperty, "ThemeListView");
            ListDetail.ItemTemplate = new DataTemplate(LoadDataTemplate);
            listLayout.Children.Add(ListDetail);
            rootLayout.Children.Add(listLayout);

            // Order detail popup
            double popupHeight = Device.RuntimePlatform == Device.iOS ? 425d
                : Device.RuntimePlatform == Device.Android ? 450d : 0d;

            AbsoluteLayout.SetLayoutBounds(AddEdit_Data, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(AddEdit_Data, AbsoluteLayoutFlags.All);
            AddEdit_Data.BackgroundColor = Color.FromRgba(128, 128, 128, 192);
            AddEdit_Data.IsVisible = false;
            AddEdit_Data.HeightRequest = popupHeight;

            var popupGrid = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0),
                HeightRequest = popupHeight
            };
            popupGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
            popupGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(195) });
            popupGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(215) });

            var closeLayout = new StackLayout
            {
                WidthRequest = 24,
                HeightRequest = 24,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, -10, -10, 0)
            };
            Grid.SetRow(closeLayout, 0);
            Img_Close.HeightRequest = 24;
            Img_Close.WidthRequest = 24;
            closeLayout.Children.Add(Img_Close);
            popupGrid.Children.Add(closeLayout);

            var detailLayout = new StackLayout { HeightRequest = 50 };
            Grid.SetRow(detailLayout, 1);
            ListDetailView.Margin = new Thickness(5, 0, 5, 0);
            ListDetailView.HasUnevenRows = true;
            ListDetailView.SeparatorVisibility = SeparatorVisibility.None;
            ListDetailView.SetDynamicResource(StyleProperty, "ThemeListView");
            ListDetailView.ItemTemplate = new DataTemplate(new OrderDetailCellTemplate { root = this }.LoadDataTemplate);
            detailLayout.Children.Add(ListDetailView);
            popupGrid.Children.Add(detailLayout);

            // Totals
            var totalsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = (Color)Application.Current.Resources["NavigationPrimary"]
            };
            Grid.SetRow(totalsLayout, 2);

            var totalsGrid = new Grid();
            totalsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });

            var amountsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(amountsLayout, 1);

            var amountsGrid = new Grid();
            amountsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            amountsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            amountsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            amountsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            amountsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            double microSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            void AddAmountRow(int row, string caption, Label amount)
            {
                var captionLabel = new Label
                {
                    Text = caption,
                    FontSize = microSize,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                captionLabel.SetDynamicResource(Label.TextColorProperty, "InverseText");
                Grid.SetRow(captionLabel, row);
                Grid.SetColumn(captionLabel, 0);
                amountsGrid.Children.Add(captionLabel);

                amount.FontSize = microSize;
                amount.FontAttributes = FontAttributes.Bold;
                amount.SetDynamicResource(Label.TextColorProperty, "InverseText");
                amount.HorizontalTextAlignment = TextAlignment.End;
                amount.Margin = new Thickness(0, 0, 5, 0);
                Grid.SetRow(amount, row);
                Grid.SetColumn(amount, 1);
                amountsGrid.Children.Add(amount);
            }

            AddAmountRow(0, "Gross Amt.", LBLGrossAmount);
            AddAmountRow(1, "Delivery", LBLDeliveryCharges);
            AddAmountRow(2, "Net Amt.", LBLNetAmount);

            amountsLayout.Children.Add(amountsGrid);
            totalsGrid.Children.Add(amountsLayout);
            totalsLayout.Children.Add(totalsGrid);
            popupGrid.Children.Add(totalsLayout);

            AddEdit_Data.Content = popupGrid;
            rootLayout.Children.Add(AddEdit_Data);

            // Waiting overlay
            overlay.IsVisible = false;
            overlay.SetDynamicResource(StyleProperty, "ThemeOverlayWaiting");

            var waitingLayout = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var activityIndicator = new ActivityIndicator { IsRunning = true };
            activityIndicator.SetDynamicResource(StyleProperty, "ThemeActivityIndicator");
            waitingLayout.Children.Add(activityIndicator);

            overlay.Content = waitingLayout;
            rootLayout.Children.Add(overlay);

            Content = rootLayout;
        }
    }
}
