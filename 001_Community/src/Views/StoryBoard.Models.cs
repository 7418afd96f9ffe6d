/*
 * Defines the shapes a story board binds to: a story with its poster's details and optional media,
 * and a media item. Each story computes display values: an avatar image decoded from a base64
 * string, with a default icon as fallback, plus flags for whether it carries media and whether its
 * description is a link. Each media item turns its stored name into a full address under
 * InitData.URL when it is held on the server.
 */
using Community.Controls;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using Plugin.Screenshot;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Community.Views.DashBoard;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryBoard : ContentPage
    {
        class storyinfo
        {
            public int storyid { get; set; }
            public int storyby { get; set; }
            public string storydescription { get; set; }
            public int countlike { get; set; }
            public int noofmedia { get; set; }
            public DateTime storydate { get; set; }
            public string membername { get; set; }
            public string communityname { get; set; }

            public string tiny_photoimage { get; set; }

            /// <summary>
            /// The base64 text is decoded inside the stream factory, so decoding happens whenever
            /// the image source opens the stream. A null value falls back to the bundled icon
            /// through the implicit string-to-ImageSource conversion.
            /// </summary>
            public ImageSource pImg
            {
                get
                {
                    if (tiny_photoimage != null)
                    {
                        return ImageSource.FromStream(
                            () => new MemoryStream(Convert.FromBase64String(this.tiny_photoimage)));
                    }
                    return "icon_male.png";
                }
            }

            public List<mediadata> media { get; set; }

            public bool isedit { get; set; }
            public bool isadd { get; set; }
            public string communityarea { get; set; }
            public string communityareagroup { get; set; }
            /// <summary>
            /// This is true as soon as the list exists, even when it holds no items.
            /// </summary>
            public bool isMedia
            {
                get
                {
                    if (media == null)
                    {
                        return false;
                    }
                    return true;
                }
            }

            public bool isLink
            {
                get
                {
                    if (storydescription.ToLower().StartsWith("https://") || storydescription.ToLower().StartsWith("http://"))
                    {
                        return true;
                    }
                    return false;
                }
            }
            /// <summary>
            /// Both branches return the same value, so this is simply the negation of isLink.
            /// </summary>
            public bool isText
            {
                get
                {
                    if (isLink)
                    {
                        return false;
                    }
                    return !isLink;
                }
            }
        }

        class mediadata
        {
            public int mediaid { get; set; }
            public string medianame { get; set; }
            public string medialocation { get; set; }
            /// <summary>
            /// Only the exact, case-sensitive value "Server" gets the prefix; for example, "a.jpg"
            /// becomes InitData.URL + "storydata/a.jpg".
            /// </summary>
            public string path
            {
                get
                {
                    if (medialocation == "Server")
                    {
                        return InitData.URL + "storydata/" + medianame;
                    }
                    else
                    {
                        return medianame;
                    }
                }
            }
            /// <summary>
            /// Unlike path, a server name that already starts with "http" is left as is. The server
            /// case returns a Uri and the other case a string; both convert implicitly to
            /// ImageSource.
            /// </summary>
            public ImageSource _medianame
            {
                get
                {
                    if (medialocation == "Server" && !medianame.ToLower().StartsWith("http"))
                    {
                        return new Uri(InitData.URL + "storydata/" + medianame);
                    }
                    else
                    {
                        return medianame;
                    }
                }
            }
            public bool isdeleted { get; set; }
        }

    }
}
