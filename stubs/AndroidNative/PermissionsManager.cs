// Stand-in for Android Native runtime permissions (PermissionsManager, AN_Permission, AN_PermissionState, AN_GrantPermissionsResult): a request is granted at once.
using System;
using System.Collections.Generic;

public enum AN_Permission
{
	STORAGE,
}

public enum AN_PermissionState
{
	GRANTED,
	DENIED,
}

public class AN_GrantPermissionsResult
{
	public Dictionary<AN_Permission, AN_PermissionState> RequestedPermissionsState { get; private set; }

	public AN_GrantPermissionsResult(Dictionary<AN_Permission, AN_PermissionState> states)
	{
		RequestedPermissionsState = states;
	}
}

public class PermissionsManager
{
	private static PermissionsManager _instance;
	private static readonly HashSet<AN_Permission> _granted = new HashSet<AN_Permission>();

	public static event Action<AN_GrantPermissionsResult> ActionPermissionsRequestCompleted;

	public static PermissionsManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new PermissionsManager();
			return _instance;
		}
	}

	public static bool IsPermissionGranted(AN_Permission permission)
	{
		return _granted.Contains(permission);
	}

	public void RequestPermissions(params AN_Permission[] permissions)
	{
		Dictionary<AN_Permission, AN_PermissionState> states = new Dictionary<AN_Permission, AN_PermissionState>();
		foreach (AN_Permission permission in permissions)
		{
			_granted.Add(permission);
			states[permission] = AN_PermissionState.GRANTED;
		}
		if (ActionPermissionsRequestCompleted != null)
			ActionPermissionsRequestCompleted(new AN_GrantPermissionsResult(states));
	}

	// Host/test side: nothing granted, no listeners (between tests).
	public static void Reset()
	{
		_granted.Clear();
		ActionPermissionsRequestCompleted = null;
	}
}
