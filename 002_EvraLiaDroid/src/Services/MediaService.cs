/*
 * Saves image bytes as a file in the public Pictures directory on external storage and reports
 * success as a bool.
 */
using System;
using System.IO;
using Android.Provider;
using Android.OS;
using Android.Graphics;
using Android.Content;
using Android.Media;
using Community.Services;
using EvraLia.Droid.Services;

[assembly: Xamarin.Forms.Dependency(typeof(MediaService))]
namespace EvraLia.Droid.Services
{
    public class MediaService : IMediaService
    {
        Context CurrentContext
        {
            get
            {
                return Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
            }
        }
        public bool SaveImageFromByte(byte[] imageByte, string filename)
        {
            bool isok = true;
            try
            {
                // The filename is joined to the directory as given, and an existing file at that
                // path is overwritten.
                string path = System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).ToString(), filename);
                System.IO.File.WriteAllBytes(path, imageByte);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing permission or a missing directory, returns false,
                // and the exception itself is discarded.
                isok = false;

            }
            return isok;
        }

        public void DisableScreenCapture()
        {

        }
    }
}
