// Stand-in for Prime31's Etcetera plug-in, notifications part: scheduled local notifications are
// held by id (nothing is shown) until cancelled.
using System.Collections.Generic;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
		}
	}

	public static class EtceteraAndroid
	{
		/// <summary>Host side: the notifications scheduled and not cancelled, by id.</summary>
		public static readonly Dictionary<int, AndroidNotificationConfiguration> scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
		static int lastId;

		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			scheduled[++lastId] = config;
			return lastId;
		}

		public static void cancelNotification(int notificationId)
		{
			scheduled.Remove(notificationId);
		}
	}
}
