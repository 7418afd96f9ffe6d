// Stands in for the services Xamarin.Forms.Platform.Android registers with DependencyService for
// Forms itself: the system resources (the Device.Styles) and the store of Application.Properties
// (PropertyStore.forms in the app's storage, written with DataContractSerializer as on Android).
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(ResourcesProvider))]
[assembly: Dependency(typeof(Deserializer))]

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            Style LabelStyle(double size) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(24),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
                [Device.Styles.BodyStyleKey] = LabelStyle(16),
                [Device.Styles.CaptionStyleKey] = LabelStyle(12),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
            };
        }
    }

    internal sealed class Deserializer : IDeserializer
    {
        static string File => Path.Combine(global::Android.Phone.StorageDir, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!System.IO.File.Exists(File)) return Task.FromResult<IDictionary<string, object>>(null);
            using (var stream = System.IO.File.OpenRead(File))
            {
                if (stream.Length == 0) return Task.FromResult<IDictionary<string, object>>(null);
                try
                {
                    return Task.FromResult((IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream));
                }
                catch (SerializationException)
                {
                    // Only a SerializationException gives null here; Forms on Android catches any
                    // exception while reading and returns null.
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            // The file is written as text XML here; Forms on Android wraps the stream in a binary
            // XmlDictionaryWriter, so the two files cannot be read in each other's place.
            using (var stream = System.IO.File.Create(File + ".tmp"))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            if (System.IO.File.Exists(File)) System.IO.File.Delete(File);
            System.IO.File.Move(File + ".tmp", File);
            return Task.CompletedTask;
        }
    }
}
