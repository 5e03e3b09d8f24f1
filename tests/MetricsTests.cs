// BI metrics: events reach the collection server (the receiver) with consent, wait on disk while it is down; the queues' rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using RentaLia.BI;
using ShortFusedHost;
using Xunit;

public class MetricsTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "shortfused-metrics-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		Metrics.Stop();
		MetricsServer.Start();
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	// What the receiver took from this test's device (one receiver serves the whole process).
	List<JObject> Received()
	{
		string device = File.ReadAllText(Path.Combine(dir, "device_id.txt"));
		return MetricsServer.Receiver.Records.Select(JObject.Parse).Where(r => (string)r["device_id"] == device).ToList();
	}

	static List<string> Names(IEnumerable<JObject> records)
	{
		return records.Select(r => (string)r["event"]).ToList();
	}

	// The sender works in real time, beside the frames: wait a bounded time for it.
	static bool Eventually(Func<bool> condition)
	{
		var deadline = DateTime.UtcNow.AddSeconds(10);
		while (!condition())
		{
			if (DateTime.UtcNow > deadline)
				return false;
			System.Threading.Thread.Sleep(20);
		}
		return true;
	}

	// The records waiting in a data folder's queue file, oldest first (read without removing).
	static List<JObject> Queued(string folder)
	{
		var records = new List<JObject>();
		var copy = Path.Combine(folder, "queue-copy");
		File.Copy(Path.Combine(folder, Metrics.QUEUE_FILE), copy, true);
		var queue = new MetricsFileQueue(copy, 1 << 22);
		MetricsQueuePeekResult next;
		while (queue.TryPeek(out next))
		{
			records.Add(JObject.Parse(next.stringValue));
			queue.Remove(next);
		}
		File.Delete(copy);
		return records;
	}

	[Fact]
	public void EventsOfALevelReachTheReceiver()
	{
		// The first start shows the first-play tutorials; after them a start opens the main menu.
		var game = new Game(dir);
		game.Start();
		game.Run("wait 5");
		foreach (var tutorial in TutorialController.StartingTutorials)
			game.Run("click TutorialButton", "wait 1");
		game.Run("quit");

		// Allow data usage in settings, play an arcade level and quit it from the pause menu: game over.
		game = new Game(dir);
		game.Start();
		game.Run("wait 3", "click SettingsButton", "wait 1", "click DataUsageButton", "wait 1", "click AllowTrackingButton", "wait 1",
			"click PlayButton", "wait 5", "click StartButton", "wait 2", "click PauseButton", "wait 1", "click QuitButton", "wait 1", "click QuitYesButton", "wait 5");

		Assert.True(Eventually(() => Names(Received()).Contains("Ended_Arcade")), string.Join(",", Names(Received())));
		var started = Received().First();
		Assert.Equal("Started_Arcade_Level", (string)started["event"]);
		Assert.Equal(0, (int)started["data"]["Arcade Level"]);
		Assert.Equal("com.shortfused.game", (string)started["device"]["bundle_id"]);
	}

	[Fact]
	public void EventsWaitOnDiskUntilTheServerIsUpAndNoneGoWithoutConsent()
	{
		// No consent asked yet: nothing is logged.
		var game = new Game(dir);
		game.Start();
		game.Run("wait 3");
		AnalyticsHelper.Instance.Event("Before_Consent");
		Assert.False(Metrics.HasUnpersistedEvents);

		// Consent, the server down: the events stay on disk through quitting.
		AnalyticsHelper.Instance.AllowTrackingConsent();
		MetricsServer.Stop();
		AnalyticsHelper.Instance.Event("Started_Level", new Dictionary<string, object> { { "Level", 1 } });
		AnalyticsHelper.Instance.Event("Ended_Level");
		game.Run("wait 1", "quit");
		Assert.False(Metrics.HasUnpersistedEvents);
		Assert.Empty(Received());
		var waiting = Queued(dir);
		Assert.Equal(new[] { "Started_Level", "Ended_Level" }, Names(waiting));

		// Next start with the server up: the saved consent comes back, each waiting event arrives once.
		MetricsServer.Start();
		game = new Game(dir);
		game.Start();
		game.Run("wait 2");
		Assert.True(Eventually(() => Received().Count >= 2));
		Assert.Equal(waiting.Select(r => (string)r["id"]), Received().Select(r => (string)r["id"]));
		Assert.True(Eventually(() => Queued(dir).Count == 0));  // each leaves the file once the server answered

		// Consent taken back: nothing more is logged or sent.
		AnalyticsHelper.Instance.DisallowTrackingConsent();
		AnalyticsHelper.Instance.Event("After_Consent_Withdrawn");
		Assert.False(Metrics.HasUnpersistedEvents);
		game.Run("wait 1", "quit");
		Assert.Empty(Queued(dir));
		Assert.Equal(2, Received().Count);
	}

	[Fact]
	public void FileQueueResumesWhereItStoppedAfterARestart()
	{
		Directory.CreateDirectory(dir);
		string path = Path.Combine(dir, "queue");
		var queue = new MetricsFileQueue(path, 1024);
		foreach (var text in new[] { "one", "two", "three" })
			queue.Enqueue(text);
		MetricsQueuePeekResult next;
		Assert.True(queue.TryPeek(out next));
		queue.Remove(next);

		queue = new MetricsFileQueue(path, 1024);
		Assert.True(queue.TryPeek(out next));
		Assert.Equal("two", next.stringValue);
		queue.Remove(next);
		queue.Enqueue("four");

		queue = new MetricsFileQueue(path, 1024);
		Assert.Equal(new[] { "three", "four" }, Drain(queue));
		Assert.Equal(new string[0], Drain(new MetricsFileQueue(path, 1024)));
	}

	public static IEnumerable<object[]> Queues()
	{
		yield return new object[] { "file" };
		yield return new object[] { "memory" };
	}

	MetricsQueue Make(string kind, long maxSize)
	{
		Directory.CreateDirectory(dir);
		return kind == "file" ? new MetricsFileQueue(Path.Combine(dir, "queue"), maxSize) : (MetricsQueue)new MetricsMemoryQueue("memory " + dir, maxSize);
	}

	[Theory]
	[MemberData(nameof(Queues))]
	public void PeekGivesTheOldestUntilRemoved(string kind)
	{
		var queue = Make(kind, 1024);
		MetricsQueuePeekResult next;
		Assert.False(queue.TryPeek(out next));
		Assert.Throws<MetricsException>(() => queue.Remove(next));
		queue.Enqueue("first: ünïcødé ✓");
		queue.Enqueue("second");
		Assert.True(queue.TryPeek(out next));
		Assert.True(queue.TryPeek(out var again));
		Assert.Equal("first: ünïcødé ✓", again.stringValue);
		Assert.Equal(4 + Encoding.UTF8.GetByteCount("first: ünïcødé ✓"), next.fileBytesRead);
		queue.Remove(next);
		queue.Enqueue("third");
		Assert.Equal(new[] { "second", "third" }, Drain(queue));
		Assert.True(queue.IsEmpty);
	}

	[Theory]
	[MemberData(nameof(Queues))]
	public void FullQueueDropsWhatWasReadAndRefusesWhatStillDoesNotFit(string kind)
	{
		// header 8 bytes + three records of 4 + 4 bytes fill it
		var queue = Make(kind, 32);
		foreach (var text in new[] { "aaaa", "bbbb", "cccc" })
			queue.Enqueue(text);
		Assert.Throws<MetricsException>(() => queue.Enqueue("dddd"));

		MetricsQueuePeekResult next;
		queue.TryPeek(out next);
		queue.Remove(next);
		queue.Enqueue("dddd");
		if (kind == "file")
		{
			Assert.Equal(32, new FileInfo(Path.Combine(dir, "queue")).Length);
			queue = new MetricsFileQueue(Path.Combine(dir, "queue"), 32);
		}
		Assert.Equal(new[] { "bbbb", "cccc", "dddd" }, Drain(queue));
		Assert.Throws<MetricsException>(() => queue.Enqueue(new string('e', 21)));
		queue.Enqueue(new string('e', 20));
		Assert.Equal(new[] { new string('e', 20) }, Drain(queue));
	}

	static string[] Drain(MetricsQueue queue)
	{
		var texts = new List<string>();
		MetricsQueuePeekResult next;
		while (queue.TryPeek(out next))
		{
			texts.Add(next.stringValue);
			queue.Remove(next);
		}
		return texts.ToArray();
	}
}
