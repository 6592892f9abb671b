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
		UseData(data);
		Program.Begin(scene, faces);
	}

	/// <summary>Runs the start on typed commands and returns what it printed.</summary>
	public static string Run(string commands, JsonNode data = null)
	{
		UseData(data);
		TextReader input = System.Console.In;
		TextWriter output = System.Console.Out;
		StringWriter printed = new StringWriter();
		try
		{
			System.Console.SetIn(new StringReader(commands));
			System.Console.SetOut(printed);
			Program.Main(new string[0]);
		}
		finally
		{
			System.Console.SetIn(input);
			System.Console.SetOut(output);
		}
		return printed.ToString();
	}

	private static void UseData(JsonNode data)
	{
		string path = null;
		if (data != null)
		{
			path = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid() + ".json");
			File.WriteAllText(path, data.ToJsonString());
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_DATA", path);
	}

	public static string Show(string name = null)
	{
		return Program.Show(name == null ? null : GameObject.Find(name));
	}
}
