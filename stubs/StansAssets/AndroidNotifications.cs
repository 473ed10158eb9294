// Stand-in for Stan's Android Native local notifications (global namespace): keeps and logs the scheduled notifications; the app was not launched from one.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidNotificationBuilder
{
	internal readonly int id;
	internal readonly string title;
	internal readonly string message;
	internal readonly int time;
	internal string iconName;
	internal string largeIcon;
	internal string soundName;
	internal bool vibration;

	public AndroidNotificationBuilder(int id, string title, string message, int time)
	{
		this.id = id;
		this.title = title;
		this.message = message;
		this.time = time;
	}

	public void SetIconName(string name)
	{
		iconName = name;
	}

	public void SetLargeIcon(string name)
	{
		largeIcon = name;
	}

	public void SetSoundName(string name)
	{
		soundName = name;
	}

	public void SetVibration(bool vibration)
	{
		this.vibration = vibration;
	}
}

public class AndroidNotificationManager : SA.Common.Pattern.Singleton<AndroidNotificationManager>
{
	// The id a notification carries when it launched the app; none did.
	const int NoLaunchNotification = -1;

	public event Action<int> OnNotificationIdLoaded;

	readonly List<AndroidNotificationBuilder> scheduled = new List<AndroidNotificationBuilder>();

	public int ScheduleLocalNotification(AndroidNotificationBuilder builder)
	{
		scheduled.RemoveAll(n => n.id == builder.id);
		scheduled.Add(builder);
		Debug.Log("[AndroidNotifications] notification #" + builder.id + " scheduled in " + builder.time + " s: \"" + builder.title + "\" / \"" + builder.message + "\"" + (builder.vibration ? " (vibrates)" : string.Empty));
		return builder.id;
	}

	public void CancelAllLocalNotifications()
	{
		Debug.Log("[AndroidNotifications] notifications cancelled (" + scheduled.Count + ")");
		scheduled.Clear();
	}

	public void LocadAppLaunchNotificationId()
	{
		Debug.Log("[AndroidNotifications] notification: loading the app's launch notification id");
		Engine.Later(1, () =>
		{
			if (this != null && OnNotificationIdLoaded != null)
			{
				OnNotificationIdLoaded(NoLaunchNotification);
			}
		});
	}
}
