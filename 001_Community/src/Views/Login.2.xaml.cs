using Community.AppResources;
using Community.Controls;
using Community.Databasemodel;
using Community.Models;
using Community.Services;
using Community.Singleton;
using Community.ViewModels;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Timers;
using Plugin.FirebasePushNotification;
using Community.Classes;

namespace Community.Views {
	public partial class Login: ContentPage {
  }
}
