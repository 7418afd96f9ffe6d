// Stands in for Android.Telephony, Android.Locations, Android.Provider and Android.Media
// (Mono.Android): the SIM subscriptions and the GPS provider of Phone, the settings action, and the
// audio attributes of a notification.
using System.Collections.Generic;
using System.Linq;

namespace Android.Telephony
{
    public class SubscriptionInfo
    {
        public int SubscriptionId { get; set; }
        public int SimSlotIndex { get; set; }
        public string Number { get; set; }
        public string CarrierName { get; set; }
        public string CountryIso { get; set; }
    }

    public class SubscriptionManager
    {
        /// <summary>The SIMs in Phone.Sims; null when there is none, as on a phone.</summary>
        public IList<SubscriptionInfo> ActiveSubscriptionInfoList
        {
            get
            {
                var sims = Android.Phone.Sims.Select((number, slot) => new SubscriptionInfo { SubscriptionId = slot + 1, SimSlotIndex = slot, Number = number, CarrierName = "", CountryIso = "" }).ToList();
                return sims.Count == 0 ? null : sims;
            }
        }

        public string GetPhoneNumber(int subscriptionId) => Android.Phone.Sims.ElementAtOrDefault(subscriptionId - 1) ?? "";
    }
}

namespace Android.Locations
{
    public class LocationManager
    {
        public const string GpsProvider = "gps";

        /// <summary>GPS is on when the phone has a position.</summary>
        public bool IsProviderEnabled(string provider) => provider == GpsProvider && Android.Phone.Position != null;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Media
{
    public enum AudioContentType { Sonification = 4 }

    public enum AudioUsageKind { Notification = 5 }

    public class AudioAttributes
    {
        public AudioContentType ContentType { get; private set; }
        public AudioUsageKind Usage { get; private set; }

        public class Builder
        {
            readonly AudioAttributes attributes = new AudioAttributes();
            public Builder SetContentType(AudioContentType contentType) { attributes.ContentType = contentType; return this; }
            public Builder SetUsage(AudioUsageKind usage) { attributes.Usage = usage; return this; }
            public AudioAttributes Build() => attributes;
        }
    }
}
