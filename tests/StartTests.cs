// Start: the first start runs the splash into the first-play tutorials; once they were shown, a restart goes to the main menu.
using System;
using System.IO;
using ShortFusedHost;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartShowsTutorialsAndRestartGoesToMainMenu()
	{
		string dir = Path.Combine(Path.GetTempPath(), "shortfused-start-" + Guid.NewGuid().ToString("N"));
		try
		{
			var game = new Game(dir);
			game.Start();
			string screen = game.Run("wait 5", "show");
			Assert.Contains("state: Tutorial", screen);
			Assert.Contains("[Message] Swipe to move your bomb", screen);
			Assert.Equal(0, Engine.ExceptionCount);

			foreach (var tutorial in TutorialController.StartingTutorials)
				Assert.Equal("", game.Run("wait 1", "click TutorialButton"));
			screen = game.Run("wait 1", "show");
			Assert.DoesNotContain("state: Tutorial", screen);
			game.Run("quit");
			Assert.True(game.Exited);
			Assert.Equal(0, Engine.ExceptionCount);

			var again = new Game(dir);
			again.Start();
			screen = again.Run("wait 5", "show");
			Assert.Contains("state: Menu_Main", screen);
			Assert.Contains("PlayButton", screen);
			Assert.Equal(0, Engine.ExceptionCount);
		}
		finally
		{
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
		}
	}
}
