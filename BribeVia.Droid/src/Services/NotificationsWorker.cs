/*
 * Runs as a WorkManager worker and, when the app has not been opened for a day, posts a single
 * reminder notification. Which reminder it posts depends on the parity of the current
 * ReminderInterval-length slot. One kind is a fixed "New Outfits" message that opens
 * SplashActivity on the outfits tab. The other fetches 36 outfits, picks one at random and opens
 * it in OutfitActivity on top of MainActivity. Both post on the same channel with the same
 * notification id, so a newer reminder replaces one still showing. DoWork blocks until this
 * finishes and then reports success; errors while loading the outfit are only logged.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Util;
using Java.Lang;
using Newtonsoft.Json;
using BribeVia.Repository;
using BribeVia.Service;

namespace BribeVia.Droid.Services
{
	public class NotificationsWorker : AndroidX.Work.Worker
	{
		const string _tag = "NotificationsWorker";
		/// <summary>
		/// The same id is used to create the channel and to build both notifications, so they land
		/// on that channel on Android 8 and later.
		/// </summary>
		const string CHANNEL_ID = "OSChannel";
		/// <summary>
		/// The work's period in minutes, which is also the length of each alternation slot: the
		/// two reminder kinds swap every ReminderInterval minutes.
		/// </summary>
		public static long ReminderInterval = 4320;
        ComponentName _serviceComponent;
		Context _context;
		string _title;
		string _message;
        PendingIntent _pending;
		
		public NotificationsWorker(Context context
            , AndroidX.Work.WorkerParameters workerParams)
            : base(context, workerParams)
		{
		
		}

		/// <summary>
		/// Returns success once SetupNotifications completes, including runs that post nothing or
		/// only log an error.
		/// </summary>
		public override AndroidX.Work.ListenableWorker.Result DoWork()
		{
            // WorkManager runs this off the UI thread, so it waits for the notification to be
            // posted before reporting success.
            SetupNotifications().Wait();

			return AndroidX.Work.ListenableWorker.Result.InvokeSuccess();
		}

		public async Task SetupNotifications()
		{
            _context = Application.Context;
            // The channel has to exist before posting on Android 8 and later, so it is created on
            // every run ahead of any notification.
            CreateNotificationChannel();
            Bitmap largeIcon = BitmapFactory.DecodeResource(_context.Resources, Resource.Drawable.tiger);

            // Milliseconds since the Unix epoch. With ReminderInterval 4320 each slot is 4320 ×
            // 60000 = 259,200,000 ms (three days). For example, now = 518,400,000 falls in slot 2,
            // parity 0, and gives the random-outfit reminder; three days later it is slot 3,
            // parity 1, and gives the generic one.
            long now = JavaSystem.CurrentTimeMillis();
            // Gives 0 or 1, the parity of the ReminderInterval-minute slot that now falls in.
            var notificationsCount = (now / (ReminderInterval * 60000)) % 2;

            // 86,400,000 ms is 24 hours. If the app was opened more recently than that, no
            // notification is posted on this run.
            if (now - MainActivity.TimeSinceOpened >= 86400000)
            {
                Log.Info(_tag, "App wasnt opened recently");
                Log.Info(_tag, "time: " + now);
                Log.Info(_tag, "MainActivity.timeSinceOpened: " + MainActivity.TimeSinceOpened);

                // Records this run's time under "notificationLog"; Commit writes it before
                // continuing.
                _context.GetSharedPreferences(MainActivity.PrefsName, FileCreationMode.Private).Edit().PutLong("notificationLog", now).Commit();

                if (notificationsCount == 1)
                {
                    // The outfits tab is set both in MainActivity's static CurrentTab and as a
                    // JSON "tab" extra for SplashActivity.
                    MainActivity.CurrentTab = TabsEnum.Outfits;
                    var resultIntent = new Intent(_context, typeof(SplashActivity));
                    resultIntent.PutExtra("tab", JsonConvert.SerializeObject(TabsEnum.Outfits));
                    resultIntent.SetFlags(ActivityFlags.NewTask);
                    // OneShot lets the pending intent be used only once.
                    _pending = PendingIntent.GetActivities(_context, 0, new Intent[] { resultIntent }, PendingIntentFlags.OneShot);

                    _title = "New Outfits!";
                    _message = "Checkout the latest outfits";

                    // Instantiate the builder and set notification elements, including pending intent:
                    Notification notification = new NotificationCompat.Builder(this.ApplicationContext, CHANNEL_ID)
                                                                 .SetContentTitle(_title)
                                                                 .SetContentText(_message)
                                                                 .SetAutoCancel(true)
                                                                 .SetSmallIcon(Resource.Drawable.tigerNotification)
                                                                 .SetLargeIcon(largeIcon)
                                                                 .SetContentIntent(_pending)
                                                                 .Build();

                    // Publish the notification:
                    NotificationManager notificationManager =
                        this.ApplicationContext.GetSystemService(Context.NotificationService) as NotificationManager;
                    // Id 1331 is also used by the other branch, so whichever reminder is posted
                    // later replaces the earlier one.
                    notificationManager.Notify(1331, notification);
                }
                else
                {
                    Outfit outfit = null;
                    try
                    {
                        outfit = await GetOutfitAsync();
                        _title = "Can you improve this outfit?";
                        _message = outfit.Title;
                       
                        // GetActivities starts both intents as one stack, so backing out of the
                        // outfit screen lands on MainActivity.
                        Intent parentIntent = new Intent(_context, typeof(MainActivity));
                        parentIntent.SetFlags(ActivityFlags.NewTask);

                        Intent childIntent = new Intent(_context, typeof(OutfitActivity));
                        childIntent.PutExtra("Outfit", JsonConvert.SerializeObject(outfit));
                        // Both extras are JSON strings: the chosen outfit and a true flag marking
                        // a launch from a notification.
                        childIntent.PutExtra("isNotification", JsonConvert.SerializeObject(true));

                        _pending = PendingIntent.GetActivities(_context, 0, new Android.Content.Intent[] { parentIntent, childIntent }, PendingIntentFlags.OneShot);

                        // Instantiate the builder and set notification elements, including pending intent:
                        Notification notification = new NotificationCompat.Builder(this.ApplicationContext, CHANNEL_ID)
                                                                   .SetContentTitle(_title)
                                                                   .SetContentText(_message)
                                                                   .SetAutoCancel(true)
                                                                   .SetSmallIcon(Resource.Drawable.tigerNotification)
                                                                   .SetLargeIcon(largeIcon)
                                                                   .SetContentIntent(_pending)
                                                                   .Build();

                        // Get the notification manager:
                        var notificationManager = NotificationManager.FromContext(_context);
                        notificationManager.Notify(1331, notification);
                   
                    }
                    catch (Android.OS.OperationCanceledException e)
                    {
                        System.Console.WriteLine("Outfit load cancelled: " + e.Message);
                    }
                    catch (System.Exception e)
                    {
                        System.Console.WriteLine(e.Message);
                    }
                }
				
			}
		}

        void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8 (API 26); earlier versions post
            // without one.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            NotificationChannel channel = new NotificationChannel(CHANNEL_ID, "OSGeneralChannel", NotificationImportance.Default)
            {
                Description = "OSGeneralChannel"
            };

            // Get the notification manager:
            var notificationManager = this.ApplicationContext.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.CreateNotificationChannel(channel);
        }

        async Task<Outfit> GetOutfitAsync()
        {
            OutfitLoader outfitsLoader = new OutfitLoader();
            // One page of 36 outfits is the pool the random pick draws from.
            await outfitsLoader.LoadMoreItems(36);

            var random = new Random();

            // Next(Count) yields 0..Count-1, so any outfit of the page can be picked. With no
            // outfits the index is out of range, and the caller catches it.
            return outfitsLoader.Outfits[random.Next(outfitsLoader.Outfits.Count)];
        }
	}
}
