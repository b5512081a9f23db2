using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The stand-in has one scene, as Unity has, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a new launch of the program on a new data folder, the collector stand-in listening.
public abstract class HostTest
{
	private static readonly StringWriter s_collected = new StringWriter();
	protected static readonly string CollectorUrl = "http://127.0.0.1:" + StartCollector(s_collected) + "/";
	protected readonly StringWriter Log = new StringWriter();

	protected HostTest()
	{
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Environment.SetEnvironmentVariable("BRASABEX_ANALYTICS_URL", CollectorUrl);
		lock (s_collected)
		{
			s_collected.GetStringBuilder().Clear();
		}
		Console.SetOut(Log);
		Relaunch();
	}

	protected static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	protected static int StartCollector(StringWriter output)
	{
		int port = FreePort();
		Collector.Start(port, output);
		return port;
	}

	// Ends the program's scene and static state; the data folder stays, as it does between launches.
	protected static void Relaunch()
	{
		foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			UnityEngine.Object.DestroyImmediate(transform.gameObject);
		}
		typeof(GA).GetField("_analytics", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	protected static List<JObject> Events(StringWriter collected = null)
	{
		collected = collected ?? s_collected;
		lock (collected)
		{
			return collected.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(JObject.Parse).ToList();
		}
	}

	protected static List<JObject> GameEvents(string name)
	{
		return Events().Where(e => (string)e["e"] == "c" && (string)e["d"]["ev"] == name).ToList();
	}

	protected static Game Launch(int seed)
	{
		UnityEngine.Random.InitState(seed);
		Game game = Host.BuildGameScene();
		Host.RunFrames();
		return game;
	}

	protected static void Play(params string[] commands)
	{
		foreach (string command in commands)
		{
			Host.Command(command);
		}
	}

	protected static string Board()
	{
		return string.Join("\n", Host.Render().Split('\n').Take(Game.Instance().GridHeight));
	}

	protected int Count(string logLine)
	{
		return Log.ToString().Split('\n').Count(line => line.Contains(logLine));
	}
}
