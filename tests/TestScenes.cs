using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The engine stand-in is one shared world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the start's own scenes on player data a test makes from the game server's state file.
/// </summary>
public static class TestScenes
{
	public static JsonNode Data()
	{
		return JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stubs", "server.json")));
	}

	public static void Open(string scene, JsonNode data = null, string faces = null)
	{
		string path = null;
		if (data != null)
		{
			path = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid() + ".json");
			File.WriteAllText(path, data.ToJsonString());
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_DATA", path);
		Program.Begin(scene, faces);
	}

	public static string Show(string name = null)
	{
		return Program.Show(name == null ? null : GameObject.Find(name));
	}
}
