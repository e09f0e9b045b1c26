// Stand-in for Prime31's Google Cloud Messaging plug-in (global namespace, as its callers use it):
// register answers the GoogleCloudMessagingManager object by name with a new registration id.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public static class GoogleCloudMessaging
{
	public static void register(string senderId)
	{
		Receiver.Send<GoogleCloudMessagingManager>("registrationSucceeded", senderId + ":" + Guid.NewGuid().ToString("N"));
	}
}

public class GoogleCloudMessagingManager : MonoBehaviour
{
	public static event Action<Dictionary<string, object>> notificationReceivedEvent;
	public static event Action<string> registrationSucceededEvent;
	public static event Action<string> unregistrationFailedEvent;
	public static event Action<string> registrationFailedEvent;
	public static event Action unregistrationSucceededEvent;

	public void registrationSucceeded(string registrationId)
	{
		if (registrationSucceededEvent != null) registrationSucceededEvent(registrationId);
	}
}
