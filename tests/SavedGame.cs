// The data folder the tests start from: a player past the first play, every tutorial seen.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

static class SavedGame
{
	public static void ReturningPlayer(string dir, params (string key, int value)[] ints)
	{
		var prefs = new Dictionary<string, int> { { "FirstPlay", 0 }, { "TutorialShown", 1 } };
		foreach (var tutorial in TutorialController.AllTutorials)
			prefs[tutorial] = 1;
		foreach (var (key, value) in ints)
			prefs[key] = value;
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "playerprefs.json"), JsonSerializer.Serialize(new { ints = prefs }));
	}
}
