/*
 * Collects the phone numbers of the active SIM subscriptions for shared code through the
 * dependency service. For each active subscription the number is read, with GetPhoneNumber on API
 * 33 and above and SubscriptionInfo.Number below that. Blank numbers are skipped, and each kept
 * number gets a leading '+' when it lacks one. Granted is true only when at least one number is
 * found. Any exception yields Granted false with the exception message, and MobileNumbers is then
 * left unset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using System.Security;
using Android.Graphics;
using Android.App;
using Android.Content;
using Android.OS;
using Android;
using Android.Content.PM;
using Android.Telephony;
using Community.Services;
using EvraLia.Droid.Services;

[assembly: Xamarin.Forms.Dependency(typeof(GetDeviceInfo))]
namespace EvraLia.Droid.Services
{
    public class GetDeviceInfo : IDeviceInfo
    {
        public IDeviceInfo.Status GetPhoneNumbers()
        {
            IDeviceInfo.Status rt = new IDeviceInfo.Status();
            rt.errmsg = "";
            try
            {
                ObservableCollection<SIMList> res = new ObservableCollection<SIMList>();
                SubscriptionManager subscriptionManager = (SubscriptionManager)Android.App.Application.Context.GetSystemService(Context.TelephonySubscriptionService);
                // A null subscription list is treated as empty, which falls through to the "can't
                // find any SIM slot" result.
                foreach (SubscriptionInfo sim in subscriptionManager.ActiveSubscriptionInfoList ?? new List<SubscriptionInfo>())
                {
                    string number = "";
                    // API 33 is Android 13, where GetPhoneNumber on SubscriptionManager is
                    // available.
                    if ((int)Build.VERSION.SdkInt >= 33)
                    {
                        number = subscriptionManager.GetPhoneNumber(sim.SubscriptionId);
                    }
                    else
                    {
                        number = sim.Number;
                    }
                    if (!string.IsNullOrEmpty(number))
                    {
                        SIMList list = new SIMList();
                        list.simindex = sim.SimSlotIndex;
                        list.carriername = sim.CarrierName;
                        list.countryiso = sim.CountryIso;
                        // For example, "4412345" is stored as "+4412345", while "+4412345" is kept
                        // unchanged.
                        if (number.StartsWith("+"))
                        {
                            list.mobileno = number;
                        }
                        else
                        {
                            list.mobileno = "+" + number;
                        }
                        res.Add(list);
                    }
                }
                // SIMs that are present but report no number also end here with Granted false and
                // the same message.
                if (res.Count > 0)
                {
                    rt.Granted = true;
                }
                else
                {
                    rt.Granted = false;
                    rt.errmsg = "We can't find any SIM slot";
                }
                // Set even when the list is empty, so callers get an empty collection rather than
                // null on this path.
                rt.MobileNumbers = res;
            }
            catch (Exception ex)
            {
                rt.Granted = false;
                rt.errmsg = "Error GetDeviceInfo: " + ex.Message;
            }
            return rt;
        }

    }
}
