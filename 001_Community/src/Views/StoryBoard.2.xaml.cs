/*
 * Runs the story board page: it shows a pull-to-refresh list of stories, and an overlay form for
 * adding, editing or deleting a story with a caption, a picture, a community area and a community
 * group. The constructor builds the view tree in code, loads the list and binds the page to a
 * StoryBoardDetailViewModel. Selecting a list row fills the form and stores a copy in editModel,
 * while the add button clears editModel. BtnSave_Clicked then edits or adds through
 * StoryBoardRepository depending on whether editModel is set, and reloads the list.
 */
using Community.AppResources;
using Community.Controls;
using Community.Helpers;
using Community.Models;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Screenshot;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views

{
    public partial class StoryBoard : ContentPage
    {
        public StoryBoardDetailViewModel _viewModel;
        public List<CommonMediaModel> lstmedia = new List<CommonMediaModel>();
        public readonly StoryBoardRepository _repository;
        public bool isDeleted = false;
        /// <summary>
        /// Picture names looked up by ListDetail_ItemSelected; IndexOf returns -1 for a name not
        /// among these four.
        /// </summary>
        public static List<string> lstImage = new List<string>(new string[] { "Pic_01", "old_villagers-smiling-3", "Pic_02", "apple" });
        /// <summary>
        /// Set only by row selection and cleared by the add button; it decides whether Save edits
        /// or adds and whether Delete does anything.
        /// </summary>
        StoryBoardModel editModel;
        /// <summary>
        /// Fallback picture returned by StoryPic() when the carousel's current item is not a
        /// CommonMediaModel.
        /// </summary>
        string galleryPicture;

        public StoryBoard()
        {
            // Created before InitializeComponent so the collection exists before any view is
            // built.
            lstMediaItems = new ObservableCollection<MediaClass>();
          
            InitializeComponent();
            MultiSelectionPicker.do_new_selection(1);
            getStoryList();

            // ImageViewer is created inside InitializeComponent, so this must follow that call.
            ImageViewer.Position = 0;
            _repository = new StoryBoardRepository();
            _viewModel = new StoryBoardDetailViewModel();

            // ImageViewer binds its ItemsSource to "Media", which resolves against this view
            // model.
            BindingContext = _viewModel;
        }

        /// <summary>
        /// Builds the page in code. The five children of the final AbsoluteLayout are added in
        /// order list, add button, form, full image, waiting overlay, so each later one is drawn
        /// above the earlier ones. With AbsoluteLayoutFlags.All, bounds are proportional: (0,0,1,1)
        /// fills the page. The add button's Y of 1.75 with height 0.5 puts its top at (1 - 0.5) ×
        /// 1.75 = 0.875 of the page height. The form backdrop's alpha of 192 out of 255 is about
        /// 75% opaque.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(StyleProperty, "ContBack");

            var listLayout = new StackLayout { Spacing = 0 };
            AbsoluteLayout.SetLayoutBounds(listLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(listLayout, AbsoluteLayoutFlags.All);

            ListDetail = new ListView
            {
                Margin = new Thickness(5, 5, 5, 5),
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
            };
            ListDetail.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            ListDetail.Refreshing += ListDetail_Refreshing;
            ListDetail.ItemSelected += ListDetail_ItemSelected;
            ListDetail.SetDynamicResource(StyleProperty, "ThemeListView");
            ListDetail.ItemTemplate = new DataTemplate(new StoryItemTemplate { root = this }.LoadDataTemplate);
            listLayout.Children.Add(ListDetail);

            FloatingActionButton = new StackLayout { IsVisible = false };
            AbsoluteLayout.SetLayoutFlags(FloatingActionButton, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(FloatingActionButton, new Rectangle(0.95, 1.75, 0.18, 0.5));
            var addButton = new Button
            {
                ImageSource = "icon_add.png",
                BorderColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
            };
            addButton.Clicked += FloatingActionButton_Clicked;
            FloatingActionButton.Children.Add(addButton);

            AddEdit_Data = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                IsVisible = false,
            };
            AbsoluteLayout.SetLayoutBounds(AddEdit_Data, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(AddEdit_Data, AbsoluteLayoutFlags.All);

            var formLayout = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0),
            };

            var galleryLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                HeightRequest = 170,
            };
            Grid.SetRow(galleryLayout, 1);
            Grid.SetColumn(galleryLayout, 0);

            icongallery = new ImageButton
            {
                Source = "icon_gallery.png",
                WidthRequest = 24,
                HorizontalOptions = LayoutOptions.End,
            };
            icongallery.Clicked += icongallery_Clicked;
            galleryLayout.Children.Add(icongallery);

            indiview = new IndicatorView
            {
                IndicatorColor = Color.LightGray,
                SelectedIndicatorColor = Color.Black,
                IndicatorSize = 5,
                HorizontalOptions = LayoutOptions.Center,
            };

            ImageViewer = new CarouselView
            {
                IndicatorView = indiview,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                BackgroundColor = Color.Transparent,
                HeightRequest = 150,
                ItemTemplate = new DataTemplate(new MediaItemTemplate { root = this }.LoadDataTemplate),
            };
            ImageViewer.SetBinding(ItemsView.ItemsSourceProperty, "Media");

            var imageFrame = new Frame
            {
                BorderColor = Color.Black,
                CornerRadius = 20,
                HasShadow = false,
                Content = ImageViewer,
            };
            galleryLayout.Children.Add(imageFrame);
            galleryLayout.Children.Add(indiview);
            formLayout.Children.Add(galleryLayout);

            var captionLabel = new Label { Text = "Caption", HorizontalOptions = LayoutOptions.Start };
            captionLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            formLayout.Children.Add(captionLabel);

            txtStoryDescription = new CustomEditor { HeightRequest = 80, WidthRequest = 300 };
            txtStoryDescription.SetDynamicResource(StyleProperty, "ObjEdit");
            var descriptionFrame = new Frame { Content = txtStoryDescription };
            descriptionFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            formLayout.Children.Add(descriptionFrame);

            var pickerLayout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Vertical };

            var postTitle = new Label
            {
                Text = AppResources.Resources.PostPublish,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            postTitle.SetDynamicResource(StyleProperty, "LabelDataViewPOPUPTitles");
            pickerLayout.Children.Add(postTitle);

            var areaLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
            };
            var areaLabel = new Label
            {
                Text = AppResources.Resources.CommunityArea,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
            };
            areaLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            areaLayout.Children.Add(areaLabel);

            PicCommunityArea = new MultiSelectionPicker();
            PicCommunityArea.SetDynamicResource(StyleProperty, "ObjEntry");
            PicCommunityArea.SetValue(MultiSelectionPicker.AllowEmptyProperty, false);
            ((InputView)PicCommunityArea).TextChanged += PicCommunityArea_TextChanged;
            var areaFrame = new Frame { Content = PicCommunityArea };
            areaFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            areaLayout.Children.Add(areaFrame);
            pickerLayout.Children.Add(areaLayout);

            var groupLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
            };
            var groupLabel = new Label
            {
                Text = AppResources.Resources.Community,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
            };
            groupLabel.SetDynamicResource(StyleProperty, "EntryLabel");
            groupLayout.Children.Add(groupLabel);

            PicCommunityGroup = new MultiSelectionPicker();
            PicCommunityGroup.SetDynamicResource(StyleProperty, "ObjEntry");
            PicCommunityGroup.SetValue(MultiSelectionPicker.AllowEmptyProperty, false);
            var groupFrame = new Frame { Content = PicCommunityGroup };
            groupFrame.SetDynamicResource(StyleProperty, "EditorFrame");
            groupLayout.Children.Add(groupFrame);
            pickerLayout.Children.Add(groupLayout);

            var pickerFrame = new Frame
            {
                BorderColor = Color.Transparent,
                HasShadow = false,
                Content = pickerLayout,
            };
            formLayout.Children.Add(pickerFrame);

            var buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0),
            };

            BtnSave = new Button { Text = AppResources.Resources.BTNSave };
            BtnSave.Clicked += BtnSave_Clicked;
            BtnSave.SetDynamicResource(StyleProperty, "ThemeButton");
            buttonLayout.Children.Add(BtnSave);

            BtnDelete = new Button { Text = AppResources.Resources.BTNDelete };
            BtnDelete.Clicked += BtnDelete_Clicked;
            BtnDelete.SetDynamicResource(StyleProperty, "ThemeButton");
            buttonLayout.Children.Add(BtnDelete);

            BtnClose = new Button { Text = AppResources.Resources.BTNClose };
            BtnClose.Clicked += BtnClose_Clicked;
            BtnClose.SetDynamicResource(StyleProperty, "ThemeButton");
            buttonLayout.Children.Add(BtnClose);

            formLayout.Children.Add(buttonLayout);

            var formScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                Content = formLayout,
            };
            AddEdit_Data.Content = formScroll;

            View_Image = new ContentView { IsVisible = false };
            AbsoluteLayout.SetLayoutBounds(View_Image, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(View_Image, AbsoluteLayoutFlags.All);
            fullimage = new PinchToZoomImage();
            overlay_close_img = new Image();
            overlay_close_img.SetDynamicResource(StyleProperty, "OverlayCloseImage");
            var imageGrid = new Grid();
            imageGrid.Children.Add(fullimage);
            imageGrid.Children.Add(overlay_close_img);
            View_Image.Content = imageGrid;

            overlay = new ContentView { IsVisible = false };
            overlay.SetDynamicResource(StyleProperty, "ThemeOverlayWaiting");
            var waitingLayout = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            var waitingIndicator = new ActivityIndicator { IsRunning = true };
            waitingIndicator.SetDynamicResource(StyleProperty, "ThemeActivityIndicator");
            waitingLayout.Children.Add(waitingIndicator);
            overlay.Content = waitingLayout;

            var mainLayout = new AbsoluteLayout();
            mainLayout.Children.Add(listLayout);
            mainLayout.Children.Add(FloatingActionButton);
            mainLayout.Children.Add(AddEdit_Data);
            mainLayout.Children.Add(View_Image);
            mainLayout.Children.Add(overlay);

            Content = mainLayout;
        }

        void ListDetail_Refreshing(object sender, System.EventArgs e)
        {
            var view = (sender as ListView);

            getStoryList();
            // Setting IsRefreshing back to false stops the pull-to-refresh spinner once the reload
            // call returns.
            view.IsRefreshing = false;

        }

        void icongallery_Clicked(object sender, System.EventArgs e)
        {
            StackLayout_GalleryPop.IsVisible = false;
        }

        /// <summary>
        /// Resets the form for a new story; editModel becomes null, so the next Save takes the Add
        /// branch.
        /// </summary>
        void FloatingActionButton_Clicked(object sender, System.EventArgs e)
        {
            MultiSelectionPicker.do_new_selection(0);
            txtStoryDescription.Text = "";
            editModel = null;

            UIHelper.View_Disable(snappingStackLayout);
            AddEdit_Data.IsVisible = true;
            AddEdit_Data.BackgroundColor = Color.FromRgba(128, 128, 128, 0.7);
            fullimage.ItemTemplate = null;
            fullimage.ItemsSource = null;
            gallerypop.BackgroundColor = Color.Black;
            StackLayout_GalleryPop.IsVisible = true;
            indiview.IsVisible = true;
            ListDetail.IsEnabled = false;
            
            // The same lstmedia instance is cleared, refilled from fillmedia and handed back as
            // the image source.
            lstmedia.Clear();
            lstmedia.AddRange(fillmedia());
            fullimage.ItemsSource = lstmedia;
        

            FloatingActionButton.IsVisible = false;
            IsFilterListVisible = false;
            UIHelper.View_StepIn_Animation(gridMain, Controls.Animation.Bounce);
        }


        public void MultiSelectionPicker_SelectedItemsChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        void PicCommunityArea_TextChanged(object sender, System.EventArgs e)
        {

        }

        void PicCommunityGroup_TextChanged(object sender, System.EventArgs e)
        {
           

        }

        /// <summary>
        /// Copies the selected row into a new StoryBoardModel, so the form edits a copy that keeps
        /// the row's StoryBoardHeaderId for the repository Edit call.
        /// </summary>
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e == null)
                return;

            var item = e.SelectedItem as StoryBoardDetailViewModel;
            if (item == null)
                return;
            var selectedItem = new StoryBoardModel()
            {
                StoryBoardHeaderId = item.StoryBoardHeaderId,
                CommunityArea = item.CommArea,
                CommunityGroup = item.CommGrp,
                StoryDescription = item.StoryText,
                StoryPic = item.StoryPic,
            };
            editModel = selectedItem;

            txtStoryDescription.Text = item.StoryText;


            PicCommunityArea.SelectedItem = item.CommArea;
            PicCommunityGroup.SelectedItem = item.CommGrp;

            UIHelper.View_Disable(snappingStackLayout);

            // A row with no picture shows the first image; a picture missing from lstImage yields
            // index -1.
            if (item.StoryPic != null)
            {
                
            
         var   index = lstImage.IndexOf(item.StoryPic);
                    fullimage.SelectedItem = index;

            }
            else
                fullimage.SelectedItem = 0;

            UIHelper.View_Enable(AddEdit_Data);
            AddEdit_Data.IsVisible = true;

            // Tints the chosen row so it stands out while the form is open.
            item.AccentColor = Color.LightBlue;
        }

        void StackLayout_Clicked(object sender, System.EventArgs e)
        {
        }

        void BtnSave_Clicked(object sender, System.EventArgs e)
        {
            
            isDeleted = false;
            // Validation runs in this order and stops at the first failure. Only a null caption is
            // rejected, so the empty text set by the add button passes.
            if (txtStoryDescription.Text is null)
            {
                UIHelper.ShowAlert("Failure", "Story Description cannot be empty");
                return;
            }

            if (icongallery is null)
            {
                UIHelper.ShowAlert("Failure", "Uplod Story excess");
                return;
            }
            if (PicCommunityArea.SelectedItem is null)
            {
                UIHelper.ShowAlert("Failure", "Please select area");
                return;
            }
            if (PicCommunityGroup.SelectedItem is null)
            {
                UIHelper.ShowAlert("Failure", "Please select group");
                return;
            }

            try
            {
                // `as` gives null when the picker holds something other than a CommonMediaModel;
                // reading Id then throws, and the catch below shows that as a failure alert.
                CommonMediaModel commitem = PicCommunityArea.SelectedItem as CommonMediaModel;
                CommonMediaModel communityGroup = PicCommunityGroup.SelectedItem as CommonMediaModel;

                var data = new StoryBoardModel()
                {
                   
                    CommunityArea =commitem.Id,
                    CommunityGroup = communityGroup.Id,
                     StoryPic = StoryPic(),
                    StoryDescription = txtStoryDescription.Text,
                };

                // Editing copies the new values onto editModel so its header id is kept; otherwise
                // a fresh model is added.
                if (editModel is StoryBoardModel)
                {
                    var model = (editModel as StoryBoardModel);
                    model.StoryDescription = data.StoryDescription;
                    model.CommunityGroup = data.CommunityGroup;
                    model.StoryPic = data.StoryPic;
                    model.CommunityArea = data.CommunityArea;

                    _repository.Edit(model);
                }
                else
                    _repository.Add(data);
            }
            catch (Exception ex)
            {
                UIHelper.ShowAlert("Failure", ex.Message);
                return;
            }

            // Reached only after the repository call succeeds; on failure the form stays open with
            // its input.
            FloatingActionButton.IsVisible = true;

            galleryPicture = "";

            AddEdit_Data.IsVisible = false;
            IsFilterListVisible = true;
            ListDetail.IsEnabled = true;

            getStoryList();
        }
        /// <summary>
        /// Prefers the carousel's current CommonMediaModel icon URL and otherwise returns
        /// galleryPicture, which is "" after a save and null after delete or close.
        /// </summary>
        string StoryPic()
        { 

        if (ImageViewer.CurrentItem is CommonMediaModel)
        return (ImageViewer.CurrentItem as CommonMediaModel).strIconUrl;
        else
        return galleryPicture;
        }

        void BtnDelete_Clicked(object sender, System.EventArgs e)
        {
            isDeleted = true;
            // With no selected story there is nothing to delete, and the form stays open.
            if (editModel is StoryBoardModel)
            {
                var model = (editModel as StoryBoardModel);

                _repository.Delete(model);
            }
            else
                return;

            FloatingActionButton.IsVisible = true;

            galleryPicture = null;

            AddEdit_Data.IsVisible = false;
            IsFilterListVisible = true;

            getStoryList();

            txtStoryDescription.Text = "";
        }

        /// <summary>
        /// Hides the form without saving and re-enables the list.
        /// </summary>
        void BtnClose_Clicked(object sender, System.EventArgs e)
        {
            FloatingActionButton.IsVisible = true;

            galleryPicture = null;

            ImageViewer.MakeAsDefaultSelection();
            ListDetail.IsEnabled = true;
            AddEdit_Data.IsVisible = false;
            IsFilterListVisible = true;
        }
#pragma warning disable CS0067 // The event 'StoryBoard.screenshotExecute' is never used
        public event Action screenshotExecute;
#pragma warning restore CS0067 // The event 'StoryBoard.screenshotExecute' is never used

        ObservableCollection<MediaClass> lstMediaItems { get; set; }
        /// <summary>
        /// Static list of seven media names shared by all instances of the page.
        /// </summary>
        public static List<string> lstIconsListNew = new List<string>(new string[] { "media1", "media2", "media3", "media4", "media5", "media6", "media7" });



        /// <summary>
        /// Image Preview for what is selected from Gallery
        /// </summary>
        class BindableStackLayout : StackLayout
        {
            /// <summary>
            /// Bindable property for the Source of the <seealso cref="Image"/>.
            /// </summary>
            public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(BindableStackLayout), null,
            propertyChanged:
                (bindable, oldValue, newValue) =>
                {
                    // Check if there are is an image and remove it.
                    var stack = (BindableStackLayout)bindable;
                    // An image that is still loading is left in place, so the new image is
                    // inserted ahead of it and both stay in the layout.
                    if (stack.Children.Count > 0 && stack.Children[0] is Image &&
                        !(stack.Children[0] as Image).IsLoading)
                        ((StackLayout)bindable).Children.RemoveAt(0);

                    // Create a new image based on the binding and insert it at the first place.
                    var image = new Image { Source = (ImageSource)newValue };
                    ((Image)image).IsOpaque = true;
                    ((Image)image).Source = (ImageSource)newValue;
                    // The binding to this layout's Source makes the image follow later Source
                    // values, while each change also prepends a new image.
                    image.SetBinding(Image.SourceProperty, new Binding(nameof(Source), source: (BindableStackLayout)bindable));
                    ((BindableStackLayout)bindable).Children.Insert(0, image);
                });

            public ImageSource Source
            {
                get { return (ImageSource)GetValue(SourceProperty); }
                set { SetValue(SourceProperty, value); }
            }
        }

    }




}
