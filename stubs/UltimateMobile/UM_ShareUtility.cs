// Stand-in for Ultimate Mobile sharing (UM_ShareUtility): records and prints what would go to the share sheet.
using System;
using UnityEngine;

public static class UM_ShareUtility
{
	// The last share, for the host and tests to read.
	public static string LastCaption { get; private set; }
	public static string LastMessage { get; private set; }
	public static Texture2D LastTexture { get; private set; }
	public static int ShareCount { get; private set; }

	public static void ShareMedia(string caption, string message, Texture2D texture)
	{
		LastCaption = caption;
		LastMessage = message;
		LastTexture = texture;
		ShareCount++;
		Console.WriteLine("Share: " + caption + " | " + message);
	}

	// Host/test side: forget the last share (between tests).
	public static void Reset()
	{
		LastCaption = null;
		LastMessage = null;
		LastTexture = null;
		ShareCount = 0;
	}
}
