// The objects that a game class's static event (or delegate field) calls: its handlers' targets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

static class Listeners
{
	public static IEnumerable<object> Of(Type type, string eventName)
	{
		var handlers = (Delegate)type.GetField(eventName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
		return handlers == null ? Enumerable.Empty<object>() : handlers.GetInvocationList().Select(d => d.Target);
	}
}
