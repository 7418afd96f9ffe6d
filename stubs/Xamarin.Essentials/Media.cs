// Stands in for Xamarin.Essentials files and MediaPicker: files are plain paths; the camera and the
// gallery give the picture the user handed to the phone (StandIn.Pictures, the launcher's photo
// command) as a copy in the app's cache folder, and with none handed they end as when the user
// cancels (null).
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public abstract class FileBase
    {
        protected FileBase(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath) { }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath) { }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class MediaPicker
    {
        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Picture());

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Picture());

        static FileResult Picture() => StandIn.Pictures.Take("cache") is string path ? new FileResult(path) : null;
    }
}

namespace Xamarin.Essentials.StandIn
{
    public static class Pictures
    {
        static string next;

        /// <summary>The picture file the user hands to the next camera or gallery request.</summary>
        public static void Hand(string path)
        {
            lock (typeof(Pictures)) next = path;
        }

        /// <summary>Takes the handed picture, copied into a file of its own in the app's folder (name: the copy's file name,
        /// numbered when a file of that name is there); null when none was handed.</summary>
        public static string Take(string folder, string name = null)
        {
            string path;
            lock (typeof(Pictures)) { path = next; next = null; }
            if (path == null) return null;
            string directory = Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, folder)).FullName, file = name ?? Path.GetFileName(path);
            var copy = Path.Combine(directory, file);
            for (int i = 1; File.Exists(copy); i++)
                copy = Path.Combine(directory, Path.GetFileNameWithoutExtension(file) + "_" + i + Path.GetExtension(file));
            File.Copy(path, copy);
            return copy;
        }
    }
}
