// Stands in for Xam.Plugin.Media (CrossMedia.Current): the phone's camera takes the picture the
// user handed to the phone (Xamarin.Essentials.StandIn.Pictures, the launcher's photo command),
// saved as the plugin saves it, under Pictures/<Directory>/<Name> in the app's folder (as it is: no
// resizing); with none handed it gives none (null, as when the user cancels).
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public enum CameraDevice { Rear, Front }

    // Named only by a using alias in the app; no member of it is used.
    public class MediaOptions { }

    public class StoreMediaOptions
    {
        protected StoreMediaOptions() { }

        public string Directory { get; set; }

        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int CustomPhotoSize { get; set; } = 100;

        public int CompressionQuality { get; set; } = 100;

        public CameraDevice DefaultCamera { get; set; }

        public bool? AllowCropping { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Media();

        class Media : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);

            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default) =>
                Task.FromResult(Xamarin.Essentials.StandIn.Pictures.Take(Path.Combine("Pictures", options.Directory ?? ""), options.Name) is string path ? new MediaFile(path) : null);
        }
    }
}
