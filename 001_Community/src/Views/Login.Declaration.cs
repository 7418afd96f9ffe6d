using Community.AppResources;
using Community.Controls;
using Community.Models;
using Community.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Timers;
using Plugin.FirebasePushNotification;

namespace Community.Views {
	public partial class Login: ContentPage {
  }
}
