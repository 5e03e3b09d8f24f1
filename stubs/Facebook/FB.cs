// Stand-in for the Facebook SDK (Facebook.Unity: FB, InitDelegate, FacebookDelegate, IResult, ILoginResult): init and log-in succeed at once.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
	}

	public interface ILoginResult : IResult
	{
	}

	internal class StandInLoginResult : ILoginResult
	{
		private readonly string _permissions;

		public StandInLoginResult(IEnumerable<string> permissions)
		{
			_permissions = permissions != null ? string.Join(",", permissions) : string.Empty;
		}

		public override string ToString()
		{
			return "LoginResult(granted: " + _permissions + ")";
		}
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			IsLoggedIn = true;
			Console.WriteLine("Facebook: logged in");
			if (callback != null)
				callback(new StandInLoginResult(permissions));
		}

		public static void LogOut()
		{
			IsLoggedIn = false;
			Console.WriteLine("Facebook: logged out");
		}

		// Host/test side: not initialised, logged out (between tests).
		public static void Reset()
		{
			IsInitialized = false;
			IsLoggedIn = false;
		}
	}
}
