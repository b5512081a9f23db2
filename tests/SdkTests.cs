/*
 * Exercises the GA analytics calls directly, without the game scene. Each test builds a GAConfig
 * and calls GA.Init, then runs frames so queued events reach the collector, and reads the received
 * JSON lines through Events(). Relaunch drops GA's static instance but keeps the data folder,
 * which is how install-once and buffered delivery across launches are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrasaBex;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class SdkTests : HostTest
{
	/// <summary>
	/// A valid DEBUG config; tests override one field at a time to make it invalid.
	/// </summary>
	private static GAConfig Config()
	{
		return new GAConfig().SetApplicationId("app").SetApplicationVersion("7").SetUserId("user").SetIDFA("idfa").SetMode(Mode.DEBUG);
	}

	private static void Init(GAConfig config)
	{
		GA.Init(config);
		// Running frames lets the queued events be sent before anything is asserted.
		Host.RunFrames();
	}

	[Fact]
	public void InitSendsInstallOnlyOnTheFirstLaunchAndLoginOnEvery()
	{
		Init(Config());
		// A second Init in the same launch only logs and sends nothing.
		Init(Config());
		Assert.Equal(1, Count("[GA] Already initialized"));
		Relaunch();
		// A new launch on the same data folder sends a login but no second install.
		Init(Config());

		List<JObject> events = Events();
		Assert.Equal(new[] { "i", "l", "l" }, events.Select(e => (string)e["e"]));
		Assert.All(events, e => Assert.Equal(("user", "app"), ((string)e["u"], (string)e["a"])));
		// The install data carries exactly these fields, in this order.
		Assert.Equal(new[] { "idfa_gaid", "device", "os", "app_version", "tz" }, ((JObject)events[0]["d"]).Properties().Select(p => p.Name));
		Assert.Equal(("idfa", "7"), ((string)events[0]["d"]["idfa_gaid"], (string)events[0]["d"]["app_version"]));
		Assert.Equal(("7", "0.0.6"), ((string)events[1]["d"]["app_version"], (string)events[1]["d"]["sdk_version"]));
		// The s.i value is 1 for both first-launch events and 2 after the relaunch.
		Assert.Equal(new[] { "1", "1", "2" }, events.Select(e => (string)e["s"]["i"]));
		Assert.All(events, e => Assert.NotNull(e["s"]["st"]));
	}

	[Fact]
	public void ConfigLackingAnIdentifierOrVersionIsRefused()
	{
		// Each config lacks one required value, and each missing value logs its own message.
		Init(Config().SetApplicationId(null));
		Init(Config().SetUserId(""));
		Init(Config().SetIDFA(null));
		Init(Config().SetApplicationVersion(""));

		Assert.Equal(1, Count("application identifier"));
		Assert.Equal(1, Count("unique user identifier"));
		Assert.Equal(1, Count("IDFA/GAID"));
		Assert.Equal(1, Count("Application Version"));
		Assert.Equal(4, Count("[GA] Invalid configuration provided."));
		// A refused config creates no SceneAdapter and sends no events.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<SceneAdapter>());
		Assert.Empty(Events());
	}

	[Fact]
	public void TrackEventSendsItsPayloadWithTheAdditionsTakenWhenMade()
	{
		// Tracking before Init only logs a warning.
		GA.TrackEvent("early", new Dictionary<string, string>());
		Assert.Equal(1, Count("[GA] SDK has not been initialized."));

		int level = 3;
		Init(Config().AddToPayload("level", () => level.ToString()));
		GA.TrackEvent("level_up", new Dictionary<string, string> { { "from", "3" } });
		// The payload function ran when TrackEvent was called, so the event carries level 3, not
		// 4.
		level = 4;
		Host.RunFrames();

		JObject anEvent = Events().Single(e => (string)e["e"] == "c");
		Assert.Equal("level_up", (string)anEvent["d"]["ev"]);
		Assert.Equal(new JObject { { "from", "3" }, { "level", "3" } }, anEvent["p"]);
	}

	[Fact]
	public void TrackRevenueSendsTheAmount()
	{
		Init(Config());
		GA.TrackRevenue(250, new Dictionary<string, string> { { "sku", "gems" } });
		Host.RunFrames();

		JObject revenue = Events().Single(e => (string)e["e"] == "r");
		Assert.Equal(("250", "gems"), ((string)revenue["d"]["amount"], (string)revenue["p"]["sku"]));
	}

	[Fact]
	public void EventsWaitInTheEncryptedBufferUntilTheCollectorAnswers()
	{
		// A free port with nothing listening makes every send fail, so events stay queued.
		int port = FreePort();
		Environment.SetEnvironmentVariable("BRASABEX_ANALYTICS_URL", "http://127.0.0.1:" + port + "/");
		Init(Config());
		GA.TrackEvent("offline", new Dictionary<string, string>());
		Host.RunFrames();
		Engine.Pause(true);
		// Pausing and quitting write the queue to ga_buffer.
		Engine.Quit();

		string buffer = File.ReadAllText(Application.persistentDataPath + "/ga_buffer");
		// The event name does not appear as plain text in the file.
		Assert.DoesNotContain("offline", buffer);

		// The next launch loads the buffer; the collector comes up and the resume sends all, one at a time, in order.
		Relaunch();
		Init(Config());
		StringWriter collected = new StringWriter();
		// The collector starts on the same port only after the second Init has queued its login.
		Collector.Start(port, collected);
		Engine.Pause(false);
		Host.RunFrames();

		// The buffered install, login and custom event go first, in order, then the new launch's
		// login.
		Assert.Equal(new[] { "i", "l", "c", "l" }, Events(collected).Select(e => (string)e["e"]));
		Assert.Equal("offline", (string)Events(collected)[2]["d"]["ev"]);
	}

	[Fact]
	public void ExampleSceneButtonsSendItsEvents()
	{
		// The example component's commands init, event and revenue send these events with the
		// example's fixed ids and values.
		new GameObject("BrasaBexExample").AddComponent<BrasaBexExample>();
		Host.RunFrames();
		Host.Command("init");
		Host.Command("event");
		Host.Command("revenue");

		List<JObject> events = Events();
		Assert.Equal(new[] { "i", "l", "c", "r" }, events.Select(e => (string)e["e"]));
		Assert.All(events, e => Assert.Equal(("userId", "applicationIdentifier"), ((string)e["u"], (string)e["a"])));
		Assert.Equal(new JObject { { "extradata", "asjdkl" }, { "currentLevel", "6" }, { "balance", "6" } }, events[2]["p"]);
		Assert.Equal("399", (string)events[3]["d"]["amount"]);
	}
}
