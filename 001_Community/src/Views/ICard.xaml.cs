/*
 * Shows a member's ID card image, fetched from a web endpoint each time the page appears, and lets
 * the user save it to the device. LoadData posts to a URL ending in the person ID, decodes the
 * base64 reply into bytes kept in pID, displays them and reveals the download button. The download
 * handler confirms, hands pID to the platform media service, reports the result and, on success,
 * closes the page. A markup extension turns an embedded resource name into an image source.
 */
using System;
using System.IO;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class ICard : ContentPage
	{
        int mPersonID;
        /// <summary>
        /// Decoded card bytes from LoadData; the download handler saves exactly these.
        /// </summary>
        byte[] pID;
        public ICard (int PersonID, string membername)
		{
			InitializeComponent ();
            mPersonID = PersonID;
            Title = membername;
            // The card reloads on every appearance, not just once after construction.
            Appearing += ICard_Appearing;
        }
        void ICard_Appearing(object sender, EventArgs e)
        {
            LoadData();
        }

        private async void BTN_Download_Clicked(object sender, EventArgs e)
        {
            if(await DisplayAlert("Confirmation", Community.AppResources.Resources.AlertDownloadIDCard, Community.AppResources.Resources.Ok, Community.AppResources.Resources.Cancel))
            {
                bool downloaded = DependencyService.Get< Services.IMediaService>().
                    SaveImageFromByte(pID, "ICard_"+ mPersonID.ToString() + ".png");

                if(Device.RuntimePlatform=="iOS" && downloaded)
                {
                    await DisplayAlert("Success", "Saved in Photos", Community.AppResources.Resources.BTNClose);
                }
				else if(downloaded)
				{
					await DisplayAlert("Success", "Saved in Gallary", Community.AppResources.Resources.BTNClose);
				}
				else
				{
					await DisplayAlert("Error", "The image could not be saved", Community.AppResources.Resources.BTNClose);
					// Returning keeps the page and image open so the user can try again.
					return;
				}

                IMG_iCard.Source = null;
                BTN_Download.IsVisible = false;
                await Navigation.PopAsync();
            }

        }
        async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                overlay.IsVisible = true;
                var webURL = await InitData.GetDataFromHostUrl($"{InitData.ICardURL}{mPersonID}", "Post", null);

                string response = await webURL.Content.ReadAsStringAsync();
                string json = response;

                pID = Convert.FromBase64String(json);
                // The factory decodes the text again on each call, giving every request a fresh
                // stream.
                IMG_iCard.Source = ImageSource.FromStream(() => {
                    return new MemoryStream(Convert.FromBase64String(json)); });

                BTN_Download.IsVisible = true;
                overlay.IsVisible = false;

            }
            catch (Exception ex)
            {
                // A failed request or invalid base64 lands here; pID keeps any earlier value.
                await DisplayAlert("Error", ex.Message, "Close");
            }
            overlay.IsVisible = false;



        }



    }
    [ContentProperty("Source")]
    internal class ImageFromResource : IMarkupExtension
    {
        public string Source { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }
            // Source must be the full manifest name of a resource in this class's assembly.
            return ImageSource.FromResource(Source, typeof(ImageFromResource).GetTypeInfo().Assembly);
        }
    }
}
