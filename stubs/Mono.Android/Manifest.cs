// Stands in for Android.Manifest (Mono.Android): the permission names.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessMediaLocation = "android.permission.ACCESS_MEDIA_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string ReadPhoneNumbers = "android.permission.READ_PHONE_NUMBERS";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
