/*
 * Runs startup as a state machine polled every frame. Awake keeps this object across scene loads
 * and adds the Lua component, and Start begins CGResource initialization. Update then starts Lua
 * once CGResource reports it is initialized, and moves to Running once Lua does.
 */
using UnityEngine;

/// <summary>
/// The start: checks the resource version, then starts Lua.
/// </summary>
public class Artifact : MonoBehaviour
{
	public enum EState
	{
		RMSInitializing,
		LuaInitializing,
		Running,
	}

	public static EState state = EState.RMSInitializing;

	public static string Channel_text = string.Empty;
	public static string Channel_no = string.Empty;
	public static string PublicIP = string.Empty;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		gameObject.AddComponent<Lua>();
	}

	void Start()
	{
		state = EState.RMSInitializing;
		CGResource.Initialize();
	}

	void Update()
	{
		// Running has no case, so once it is reached Update does nothing more.
		switch (state)
		{
			case EState.RMSInitializing:
				if (CGResource.initialized)
				{
					state = EState.LuaInitializing;
					Lua.Initialize();
				}
				break;
			case EState.LuaInitializing:
				if (Lua.initialized)
				{
					state = EState.Running;
				}
				break;
		}
	}
}
