// Stands in for Plugin.Screenshot: no renderer draws pixels here, so the captured screen is a
// blank picture (a white BMP) of the screen's size in pixels, as Device.Info gives it.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Plugin.Screenshot
{
    public interface IScreenshot
    {
        Task<byte[]> CaptureAsync();

        Task<string> CaptureAndSaveAsync();
    }

    public static class CrossScreenshot
    {
        public static IScreenshot Current { get; } = new Screenshot();

        class Screenshot : IScreenshot
        {
            public Task<byte[]> CaptureAsync()
            {
                int width = (int)Device.Info.PixelScreenSize.Width, height = (int)Device.Info.PixelScreenSize.Height;
                var file = new MemoryStream();
                using (var w = new BinaryWriter(file))
                {
                    w.Write((byte)'B'); w.Write((byte)'M');
                    w.Write(54 + width * height * 4); w.Write(0); w.Write(54);
                    w.Write(40); w.Write(width); w.Write(-height);
                    w.Write((short)1); w.Write((short)32); w.Write(0); w.Write(width * height * 4);
                    w.Write(2835); w.Write(2835); w.Write(0); w.Write(0);
                    for (int i = 0; i < width * height; i++) w.Write(-1);
                }
                return Task.FromResult(file.ToArray());
            }

            public async Task<string> CaptureAndSaveAsync()
            {
                var path = Path.Combine(Path.GetTempPath(), "Screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bmp");
                File.WriteAllBytes(path, await CaptureAsync());
                return path;
            }
        }
    }
}
