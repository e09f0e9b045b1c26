/*
 * Registers the device with Google Cloud Messaging and passes a successful registration id on to a
 * single Lua callback. Init first removes and then re-adds the static handlers on
 * GoogleCloudMessagingManager's events before it calls register, so that the result is caught.
 * Every handler writes to the error log, and only the registration-success handler forwards
 * anything to Lua.
 */
using UnityEngine;
using LuaInterface;
using System.Collections.Generic;

public static class LuaGCM
{
	private static LuaFunction registrationSucceed;
	private static System.Action<string> jb;

	/// <summary>
    /// 初始化GCM
    /// </summary>
	public static void Init( string senderId )
	{
        // The handlers are removed before they are added again, so calling Init more than once
        // does not leave a named handler attached twice. Removing a delegate that was never added
        // has no effect.
        Disable ();
        GoogleCloudMessagingManager.registrationSucceededEvent += delegate (string regId)
        {
        };
		Enable ();
		// Registration starts only after the handlers are attached, so a success or failure event
		// raised by register is handled.
		GoogleCloudMessaging.register( senderId );
	}

	public static void AddRegistrationEvent( LuaFunction success )
	{
		// Only one Lua callback is kept, and a later call replaces the earlier one. It must be set
		// before registration succeeds, because the success handler calls it directly.
		registrationSucceed = success;
	}

	static void Enable()
	{
		GoogleCloudMessagingManager.notificationReceivedEvent += notificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent += registrationSucceededEvent;
		GoogleCloudMessagingManager.unregistrationFailedEvent += unregistrationFailedEvent;
		GoogleCloudMessagingManager.registrationFailedEvent += registrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationSucceededEvent += unregistrationSucceededEvent;
	}

	static void Disable()
	{
		GoogleCloudMessagingManager.notificationReceivedEvent -= notificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent -= registrationSucceededEvent;
		GoogleCloudMessagingManager.unregistrationFailedEvent -= unregistrationFailedEvent;
		GoogleCloudMessagingManager.registrationFailedEvent -= registrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationSucceededEvent -= unregistrationSucceededEvent;
	}

	private static void notificationReceivedEvent( Dictionary<string, object> dict )
	{
		Debugger.LogError( "notificationReceivedEvent" );
	}

	private static void registrationSucceededEvent( string registrationId )
	{
		Debugger.LogError( "registrationSucceededEvent: " + registrationId );
		// The registration id string is passed to Lua as the callback's only argument.
		registrationSucceed.Call (registrationId);
	}

	private static void unregistrationFailedEvent( string error )
	{
		Debugger.LogError( "unregistrationFailedEvent: " + error );
	}

	private static void registrationFailedEvent( string error )
	{
		Debugger.LogError( "registrationFailedEvent: " + error );
	}

	private static void unregistrationSucceededEvent()
	{
		Debugger.LogError( "UnregistrationSucceededEvent" );
	}
}
