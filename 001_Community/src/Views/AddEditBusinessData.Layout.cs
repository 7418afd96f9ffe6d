/*
 * Builds the business add/edit page in code: an absolute layout holds a stack with a scrollable
 * edit form and a hidden read-only view, plus a hidden waiting overlay. The two pickers take their
 * items from binding-context properties, and text and button events are wired to handlers.
 */
using Community.AppResources;
using Community.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditBusinessData : ContentPage
    {
        private ScrollView Stk_AddEdit;
        private CustomPicker PicCategory;
        private CustomEntry businessname;
        private CustomEditor description;
        private CustomEditor businessaddress;
        private CustomEntry businessarea;
        private CustomPicker PicCity;
        private CustomEntry txtGSTNO;
        private MultiSelectionPicker PicSellingArea;
        private Button BtnSave;
        /// <summary>
        /// Starts hidden.
        /// </summary>
        private Button BtnDelete;
        private Button BtnClose;
        private ScrollView Stk_View;
        private Label LBLbusinesscategory;
        private Label LBLdescription;
        private Label LBLbusinessaddress;
        private Button BtnCloseView;
        /// <summary>
        /// Added after the main stack, so when shown it covers the whole page.
        /// </summary>
        private ContentView overlay;

        /// <summary>
        /// Builds the page in code; the add/edit form shows, the view starts hidden until shown.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(StyleProperty, "ContBack");

            var pageLayout = new AbsoluteLayout();

            var mainStack = new StackLayout { Spacing = 0d };
            AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);

            // Add / edit form
            Stk_AddEdit = new ScrollView { Orientation = ScrollOrientation.Vertical, IsVisible = true };
            var addEditStack = new StackLayout
            {
                Padding = new Thickness(10d),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20d, 0d, 20d, 0d)
            };

            // Business category
            var categoryStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d };
            var categoryLabel = new Label { Text = "Business Category", HorizontalOptions = LayoutOptions.Start };
            categoryLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            categoryStack.Children.Add(categoryLabel);
            var categoryFrame = new Frame();
            categoryFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            PicCategory = new CustomPicker();
            PicCategory.SetBinding(Picker.ItemsSourceProperty, "ModelBusinessCategory");
            PicCategory.ItemDisplayBinding = new Binding("categoryname");
            PicCategory.SetDynamicResource(StyleProperty, "ObjPicker");
            categoryFrame.Content = PicCategory;
            categoryStack.Children.Add(categoryFrame);
            addEditStack.Children.Add(categoryStack);

            // Business name
            var nameStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d };
            var nameLabel = new Label { Text = "Business Name", HorizontalOptions = LayoutOptions.Start };
            nameLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            nameStack.Children.Add(nameLabel);
            var nameFrame = new Frame();
            nameFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            businessname = new CustomEntry { Keyboard = Keyboard.Default };
            businessname.TextChanged += Entry_TextChanged;
            businessname.SetDynamicResource(StyleProperty, "ObjEntry");
            nameFrame.Content = businessname;
            nameStack.Children.Add(nameFrame);
            addEditStack.Children.Add(nameStack);

            // Description
            var descriptionStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d };
            var descriptionLabel = new Label { Text = "Description", HorizontalOptions = LayoutOptions.Start };
            descriptionLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            descriptionStack.Children.Add(descriptionLabel);
            var descriptionFrame = new Frame();
            descriptionFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            description = new CustomEditor { Keyboard = Keyboard.Default, HeightRequest = 100d };
            description.TextChanged += Editor_TextChanged;
            description.SetDynamicResource(StyleProperty, "ObjEdit");
            descriptionFrame.Content = description;
            descriptionStack.Children.Add(descriptionFrame);
            addEditStack.Children.Add(descriptionStack);

            // Address
            var addressStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d };
            var addressLabel = new Label { Text = "Address", HorizontalOptions = LayoutOptions.Start };
            addressLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            addressStack.Children.Add(addressLabel);
            var addressFrame = new Frame();
            addressFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            businessaddress = new CustomEditor { Keyboard = Keyboard.Default, HeightRequest = 55d };
            businessaddress.TextChanged += Editor_TextChanged;
            businessaddress.SetDynamicResource(StyleProperty, "ObjEdit");
            addressFrame.Content = businessaddress;
            addressStack.Children.Add(addressFrame);
            addEditStack.Children.Add(addressStack);

            // Area and city
            var areaCityStack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var areaStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                HorizontalOptions = LayoutOptions.Fill,
                WidthRequest = 150d
            };
            var areaLabel = new Label { Text = AppResources.Resources.ResidentArea, HorizontalOptions = LayoutOptions.Start };
            areaLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            areaStack.Children.Add(areaLabel);
            var areaFrame = new Frame();
            areaFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            businessarea = new CustomEntry { Keyboard = Keyboard.Default, Placeholder = "કારેલીબાગ" };
            businessarea.TextChanged += Entry_TextChanged;
            businessarea.SetDynamicResource(StyleProperty, "ObjEntry");
            areaFrame.Content = businessarea;
            areaStack.Children.Add(areaFrame);
            areaCityStack.Children.Add(areaStack);

            var cityStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                HorizontalOptions = LayoutOptions.Fill,
                WidthRequest = 150d
            };
            var cityLabel = new Label { Text = AppResources.Resources.City, HorizontalOptions = LayoutOptions.Start };
            cityLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            cityStack.Children.Add(cityLabel);
            var cityFrame = new Frame();
            cityFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            PicCity = new CustomPicker();
            PicCity.SetBinding(Picker.ItemsSourceProperty, "ClsCityMst");
            PicCity.ItemDisplayBinding = new Binding("cityname");
            PicCity.SetDynamicResource(StyleProperty, "ObjPicker");
            cityFrame.Content = PicCity;
            cityStack.Children.Add(cityFrame);
            areaCityStack.Children.Add(cityStack);

            addEditStack.Children.Add(areaCityStack);

            // GST number and selling area
            var gstGrid = new Grid();
            gstGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gstGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5d, GridUnitType.Star) });
            gstGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5d, GridUnitType.Star) });

            var gstStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(gstStack, 0);
            var gstLabel = new Label { Text = "GST No", HorizontalOptions = LayoutOptions.Start };
            gstLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            gstStack.Children.Add(gstLabel);
            var gstFrame = new Frame();
            gstFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            txtGSTNO = new CustomEntry { Keyboard = Keyboard.Default };
            txtGSTNO.SetDynamicResource(StyleProperty, "ObjEntry");
            gstFrame.Content = txtGSTNO;
            gstStack.Children.Add(gstFrame);
            gstGrid.Children.Add(gstStack);

            var sellingAreaStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(sellingAreaStack, 1);
            var sellingAreaLabel = new Label { Text = "Selling Area", HorizontalOptions = LayoutOptions.Start };
            sellingAreaLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            sellingAreaStack.Children.Add(sellingAreaLabel);
            var sellingAreaFrame = new Frame();
            sellingAreaFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            PicSellingArea = new MultiSelectionPicker();
            PicSellingArea.TextChanged += PicSellingArea_TextChanged;
            PicSellingArea.SetValue(MultiSelectionPicker.AllowEmptyProperty, false);
            PicSellingArea.MinimumWidthRequest = 150d;
            sellingAreaFrame.Content = PicSellingArea;
            sellingAreaStack.Children.Add(sellingAreaFrame);
            gstGrid.Children.Add(sellingAreaStack);

            addEditStack.Children.Add(gstGrid);

            // Buttons
            var addEditButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10d,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 0d, 20d, 0d)
            };
            BtnSave = new Button { Text = AppResources.Resources.BTNSave };
            BtnSave.SetDynamicResource(StyleProperty, "ThemeButton");
            BtnSave.Clicked += BtnSave_Clicked;
            addEditButtons.Children.Add(BtnSave);
            BtnDelete = new Button { Text = AppResources.Resources.BTNDelete };
            BtnDelete.SetDynamicResource(StyleProperty, "ThemeButton");
            BtnDelete.Clicked += BtnDelete_Clicked;
            BtnDelete.IsVisible = false;
            addEditButtons.Children.Add(BtnDelete);
            BtnClose = new Button { Text = AppResources.Resources.BTNClose };
            BtnClose.SetDynamicResource(StyleProperty, "ThemeButton");
            BtnClose.Clicked += BtnClose_Clicked;
            addEditButtons.Children.Add(BtnClose);
            addEditStack.Children.Add(addEditButtons);

            Stk_AddEdit.Content = addEditStack;
            mainStack.Children.Add(Stk_AddEdit);

            // Read-only view
            Stk_View = new ScrollView { Orientation = ScrollOrientation.Vertical, IsVisible = false };
            var viewStack = new StackLayout
            {
                Padding = new Thickness(10d),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20d, 0d, 20d, 0d)
            };

            var viewCategoryStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d };
            var viewCategoryLabel = new Label { Text = "Business Category", HorizontalOptions = LayoutOptions.Start };
            viewCategoryLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            viewCategoryStack.Children.Add(viewCategoryLabel);
            LBLbusinesscategory = new Label();
            LBLbusinesscategory.SetDynamicResource(StyleProperty, "LabelDataViewPOPUP");
            viewCategoryStack.Children.Add(LBLbusinesscategory);
            viewStack.Children.Add(viewCategoryStack);

            var viewDescriptionStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d };
            var viewDescriptionLabel = new Label { Text = "Description", HorizontalOptions = LayoutOptions.Start };
            viewDescriptionLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            viewDescriptionStack.Children.Add(viewDescriptionLabel);
            var viewDescriptionFrame = new Frame();
            viewDescriptionFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            LBLdescription = new Label();
            LBLdescription.SetDynamicResource(StyleProperty, "LabelDataViewPOPUP");
            viewDescriptionFrame.Content = LBLdescription;
            viewDescriptionStack.Children.Add(viewDescriptionFrame);
            viewStack.Children.Add(viewDescriptionStack);

            var viewAddressStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0d };
            var viewAddressLabel = new Label { Text = "Address", HorizontalOptions = LayoutOptions.Start };
            viewAddressLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            viewAddressStack.Children.Add(viewAddressLabel);
            var viewAddressFrame = new Frame();
            viewAddressFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            LBLbusinessaddress = new Label();
            LBLbusinessaddress.SetDynamicResource(StyleProperty, "LabelDataViewPOPUP");
            viewAddressFrame.Content = LBLbusinessaddress;
            viewAddressStack.Children.Add(viewAddressFrame);
            viewStack.Children.Add(viewAddressStack);

            var viewButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10d,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 0d, 20d, 0d)
            };
            BtnCloseView = new Button { Text = AppResources.Resources.BTNClose };
            BtnCloseView.SetDynamicResource(StyleProperty, "ThemeButton");
            BtnCloseView.Clicked += BtnClose_Clicked;
            viewButtons.Children.Add(BtnCloseView);
            viewStack.Children.Add(viewButtons);

            Stk_View.Content = viewStack;
            mainStack.Children.Add(Stk_View);

            pageLayout.Children.Add(mainStack);

            // Waiting overlay
            overlay = new ContentView { IsVisible = false };
            overlay.SetDynamicResource(StyleProperty, "ThemeOverlayWaiting");
            var overlayStack = new StackLayout
            {
                Padding = new Thickness(10d),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var activityIndicator = new ActivityIndicator { IsRunning = true };
            activityIndicator.SetDynamicResource(StyleProperty, "ThemeActivityIndicator");
            overlayStack.Children.Add(activityIndicator);
            overlay.Content = overlayStack;
            pageLayout.Children.Add(overlay);

            Content = pageLayout;
        }
    }
}
