/*
 * Turns each Firebase Cloud Messaging message into a local notification that opens MainActivity,
 * then scans the message data for an app command. OnMessageReceived takes the title and body from
 * the notification payload, which are null for data-only messages. It passes them with the data
 * map to SendNotification. On Android 8.0 and later the notification channel is created on each
 * message, named after that message's title. Errors while building or posting are swallowed, but
 * the data scan runs after the try block, so an "APPCOMMAND" entry still reaches
 * InitData.FCMCommand.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using AndroidX.Core.App;
using Android.Media;
using Android.OS;
using Firebase.Messaging;
using System;
using Android;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace EvraLia.Droid
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        Context mContext;
        // The same id is used by the builder and by the channel, so notifications land in the
        // channel created below.
        public static string NOTIFICATION_CHANNEL_ID = "10023"; //Set to any number       
        // Overwritten on every message; it is held in a field but only used within one
        // SendNotification call.
        NotificationCompat.Builder mBuilder;
        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            var notification = message.GetNotification();
            this.SendNotification(notification?.Title, notification?.Body, message.Data);
        }
        void SendNotification(string title, string message, IDictionary<string, string> datas)
        {
            try
            {
                mContext = Android.App.Application.Context;
                var intent = new Intent(mContext, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                // The body is stored as an extra whose key is the title.
                intent.PutExtra(title, message);

                // Request code 0 with OneShot means the pending intent can be sent once.
                var pendingIntent = PendingIntent.GetActivity(mContext, 0, intent, PendingIntentFlags.OneShot);
                var attributes = new AudioAttributes.Builder()
                        .SetContentType(AudioContentType.Sonification)
                        .SetUsage(AudioUsageKind.Notification)
                        .Build();
                mBuilder = new NotificationCompat.Builder(mContext, NOTIFICATION_CHANNEL_ID);


                mBuilder.SetSmallIcon(Resource.Drawable.appicon);
                mBuilder.SetContentTitle(title)
                                .SetAutoCancel(true)
                                .SetContentTitle(title)
                                .SetContentText(message)
                                .SetChannelId(NOTIFICATION_CHANNEL_ID).SetPriority((int)NotificationPriority.High)
                                .SetVibrate(new long[0]).SetDefaults((int)(NotificationDefaults.Sound | NotificationDefaults.Vibrate))
                                .SetVisibility(1)
                                .SetSmallIcon(Resource.Drawable.appicon)
                                .SetContentIntent(pendingIntent)

                                ;

                NotificationManager notificationManager = mContext.GetSystemService(Context.NotificationService) as NotificationManager;
                // API level 26 and above require a channel; below it, the builder's channel id is
                // ignored and the priority and defaults apply instead.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    //Oreo
                    var notificationChannel = new NotificationChannel(MyFirebaseMessagingService.NOTIFICATION_CHANNEL_ID, title, NotificationImportance.High);
                    notificationChannel.EnableLights(true);
                    notificationChannel.EnableVibration(true);
                    notificationChannel.SetShowBadge(true);
                    notificationChannel.Importance = NotificationImportance.High;
                    // The values alternate wait and vibrate durations in milliseconds, starting
                    // with a 100 ms delay.
                    notificationChannel.SetVibrationPattern(new long[] { 100, 200, 300, 400, 500, 400, 300, 200, 400 });
                    if (notificationManager != null)
                    {

                        mBuilder.SetChannelId(NOTIFICATION_CHANNEL_ID);
                        // Because the id never changes, later calls reuse the same channel rather
                        // than adding new ones.
                        notificationManager.CreateNotificationChannel(notificationChannel);
                    }
                }


                // Id 0 is used for every notification, so each new message replaces the one shown
                // before.
                notificationManager.Notify(0, mBuilder.Build());
            }
            catch (System.Exception exException)
            {
                // do nothing
            }
            foreach (KeyValuePair<string, string> data in datas)
            {
                // The key match ignores case, so "AppCommand" and "appcommand" both set the
                // command.
                if (data.Key.ToUpper() == "APPCOMMAND")
                    InitData.FCMCommand = data.Value.ToString();
            }
        }
    }
}
