/*
 * Holds one advertisement and raises PopAdvt when a new non-empty image string is assigned through
 * StringImage. The handler receives that string and the display seconds, while pImg separately
 * decodes the base64 advtimage into an image.
 */
using System;
using Xamarin.Forms;

namespace Community.Models
{
    public class ModelAdvertisment
    {
        private string _AdvtImage;
        public int advtid { get; set; }
        public string advtimage { get; set; }
        public int seconds { get; set; }
        /// <summary>
        /// The stream factory decodes advtimage from base64 each time the image source opens it.
        /// </summary>
        public ImageSource pImg => ImageSource.FromStream(() => new System.IO.MemoryStream(System.Convert.FromBase64String(advtimage)));
        public string StringImage
        {
            get
            {
                return _AdvtImage;
            }
            set
            {
                // Assigning the same value again raises nothing; an empty string is stored but not
                // announced.
                if (value != _AdvtImage)
                {
                    _AdvtImage = value;
                    if (_AdvtImage != "")
                    {
                        OnAdvtShow();
                    }
                }
            }
        }
        //*****************************
        //*****************************

        public event EventHandler<ProcessEventArgs> PopAdvt;

        void OnAdvtShow()
        {
            var processArgs = new ProcessEventArgs();
            processArgs.AdvtImage = _AdvtImage;
            processArgs.second = seconds;

            // The sender passed is the boolean true rather than this object.
            PopAdvt(true, processArgs);
        }
        //*****************************
        //*****************************
        public class ProcessEventArgs : EventArgs
        {
            public String AdvtImage { get; set; }
            public int second { get; set; }
        }
    }
}
