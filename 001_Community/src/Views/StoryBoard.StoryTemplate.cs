/*
 * Builds in code the list cell that shows one story. It has a header with the poster photo, member
 * and community names and an edit menu, then a swipeable media carousel with page dots, then a
 * footer with the date, a share button and the description as plain text or as a tappable link.
 * Every shown value comes from a binding on a property name of the cell's binding context. Boolean
 * bindings decide which sections are visible. Taps and the cell's Appearing event go to handler
 * methods of this page class, and carousel items use the template from CreateImageViewerTemplate.
 */
using Community.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    /// <summary>
    /// Represents the StoryBoard page.
    /// </summary>
    public partial class StoryBoard : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StoryBoard"/> class.
        /// </summary>
        public StoryBoard()
        {
            // Loads the page's XAML part, which must happen before any element it declares is
            // used.
            InitializeComponent();
        }

        /// <summary>
        /// Each call builds a new control tree, so every cell gets its own controls that bind to
        /// its own item. The result is a ViewCell, returned as object.
        /// </summary>
        private object LoadStoryTemplate()
        {
            // Header: poster photo, member and community names, edit menu
            var storyImage = new Image
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFill
            };
            // The path is resolved against the cell's binding context, which child views inherit.
            storyImage.SetBinding(Image.SourceProperty, "pImg");

            var photoFrame = new Frame
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Transparent,
                HeightRequest = 30,
                WidthRequest = 30,
                Content = storyImage
            };
            // A dynamic resource is looked up by key, and the style updates if the resource with
            // that key is replaced later.
            photoFrame.SetDynamicResource(VisualElement.StyleProperty, "PostPhotoFrame");
            // Row and column are attached properties and only take effect once the frame is added
            // to headerGrid below.
            Grid.SetRow(photoFrame, 0);
            Grid.SetColumn(photoFrame, 0);

            var memberLabel = new Label();
            memberLabel.SetBinding(Label.TextProperty, "membername");
            memberLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var communityLabel = new Label();
            communityLabel.SetBinding(Label.TextProperty, "communityname");
            communityLabel.SetDynamicResource(VisualElement.StyleProperty, "GrayLabel");
            // This local value is set after the style and outranks any font size the GrayLabel
            // style sets.
            communityLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            var namesLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                Children = { memberLabel, communityLabel }
            };
            Grid.SetRow(namesLayout, 0);
            Grid.SetColumn(namesLayout, 1);

            var menuButton = new Button
            {
                Text = "...",
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                BackgroundColor = Color.Transparent,
                BorderWidth = 0
            };
            menuButton.Clicked += Button_Clicked;
            // The "..." menu shows only while the item's isedit value is true.
            menuButton.SetBinding(VisualElement.IsVisibleProperty, "isedit");

            var menuLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Children = { menuButton }
            };
            Grid.SetRow(menuLayout, 0);
            Grid.SetColumn(menuLayout, 2);

            // Star columns split the width left after the Auto photo column in proportion to their
            // weights. With 1 and 0.13, names get 1/1.13 (about 88.5%) and the menu gets about
            // 11.5%.
            var headerGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 10, 10, 10),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(0.13, GridUnitType.Star) }
                }
            };
            headerGrid.Children.Add(photoFrame);
            headerGrid.Children.Add(namesLayout);
            headerGrid.Children.Add(menuLayout);
            // Cell order in mainGrid comes from these row numbers, not from the order children are
            // added: header is row 0, media is row 1 and footer is row 2.
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 0);

            // Media gallery
            var indiview = new IndicatorView
            {
                IndicatorColor = Color.LightGray,
                SelectedIndicatorColor = Color.Black,
                IndicatorSize = 5,
                HorizontalOptions = LayoutOptions.Center
            };

            // Linking the indicator makes its dots follow the carousel position. The indicator
            // itself sits below the carousel in mediaLayout.
            var imageViewer = new CarouselView
            {
                IndicatorView = indiview,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                BackgroundColor = Color.Transparent,
                ItemTemplate = CreateImageViewerTemplate()
            };
            // Each element of the bound media collection becomes one carousel page rendered by the
            // item template.
            imageViewer.SetBinding(ItemsView.ItemsSourceProperty, "media");

            var mediaLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 4,
                BackgroundColor = Color.Transparent,
                HeightRequest = 170,
                Children = { imageViewer, indiview }
            };
            // The whole gallery, carousel and dots, is hidden when isMedia is false.
            mediaLayout.SetBinding(VisualElement.IsVisibleProperty, "isMedia");
            Grid.SetRow(mediaLayout, 1);
            Grid.SetColumn(mediaLayout, 0);

            // Footer: date, share button, description or link
            var dateLabel = new Label();
            // The format gives a two-digit day, the abbreviated month name, a four-digit year, a
            // 24-hour hour, minutes and the AM/PM designator, all taken from the current culture.
            dateLabel.SetBinding(Label.TextProperty, "storydate", stringFormat: "{0:dd-MMM-yyyy HH:mm tt}");
            dateLabel.SetDynamicResource(VisualElement.StyleProperty, "GrayLabel");
            dateLabel.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
            Grid.SetRow(dateLabel, 0);
            Grid.SetColumn(dateLabel, 0);

            // The icon comes from the same markup extension used in XAML. Its ProvideValue is
            // called directly with a null service provider and the result is cast to ImageSource.
            var shareButton = new ImageButton
            {
                Source = (ImageSource)new ImageFromResource { Source = "Community.Images.icon_whatsapp.png" }.ProvideValue(null),
                WidthRequest = 16,
                HeightRequest = 16,
                BackgroundColor = Color.Transparent
            };
            // Shares are started only from this tap handler and carry no command or parameter
            // binding.
            shareButton.Clicked += ImageButton_Clicked;
            Grid.SetRow(shareButton, 0);
            Grid.SetColumn(shareButton, 1);

            // The second column is a fixed 16 units to match the button's 16×16 request, and the
            // date label takes the rest.
            var dateGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(16) }
                }
            };
            dateGrid.Children.Add(dateLabel);
            dateGrid.Children.Add(shareButton);

            var dateLayout = new StackLayout
            {
                Spacing = 0,
                Children = { dateGrid }
            };

            // The label and the link button below both bind to storydescription. isText and isLink
            // choose which one shows, and if both are true, both appear.
            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, "storydescription");
            descriptionLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelCaption");
            descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");

            var textLayout = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Start,
                Children = { descriptionLabel }
            };
            textLayout.SetBinding(VisualElement.IsVisibleProperty, "isText");

            var btnDescription = new Button();
            btnDescription.SetBinding(Button.TextProperty, "storydescription");
            // Link taps go to btnDescription_Clicked, which can read the tapped item from the
            // button's binding context.
            btnDescription.Clicked += btnDescription_Clicked;
            btnDescription.SetDynamicResource(VisualElement.StyleProperty, "LinkCaption");
            btnDescription.SetDynamicResource(Button.FontSizeProperty, "MediumFontSize");

            var linkLayout = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Start,
                Children = { btnDescription }
            };
            linkLayout.SetBinding(VisualElement.IsVisibleProperty, "isLink");

            var footerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 10, 10, 10),
                Spacing = 0,
                Children = { dateLayout, textLayout, linkLayout }
            };
            // The footer fills row 2 under the media gallery.
            Grid.SetRow(footerLayout, 2);
            Grid.SetColumn(footerLayout, 0);

            // The three Auto rows take the height of their content. The single star column fills
            // the full width whatever its weight of 10.
            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) }
                }
            };
            mainGrid.Children.Add(headerGrid);
            mainGrid.Children.Add(mediaLayout);
            mainGrid.Children.Add(footerLayout);

            // The margin is 5 left, 10 top, 15 right and 0 bottom around the rounded card.
            var themeFrame = new Frame
            {
                Margin = new Thickness(5, 10, 15, 0),
                Content = mainGrid
            };
            themeFrame.SetDynamicResource(VisualElement.StyleProperty, "ThemeFrame");

            var cell = new ViewCell
            {
                View = themeFrame
            };
            // Appearing fires each time the cell comes into view, not only the first time, so its
            // handler can run many times for the same item.
            cell.Appearing += ViewCell_Appearing;
            return cell;
        }
    }
}
