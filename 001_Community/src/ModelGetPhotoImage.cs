/*
 * Pairs a person id with a base64 photo; pImg builds a stream source from photoimage and decodes
 * it when the image loads.
 */
using System;
using Xamarin.Forms;
using System.IO;

namespace Community
{
    class ModelGetPhotoImage
    {
        public decimal personid { get; set; }
        public string photoimage { get; set; }
        public ImageSource pImg { get { return ImageSource.FromStream(() => { return new MemoryStream(System.Convert.FromBase64String(photoimage)); }); } }
    }
}
