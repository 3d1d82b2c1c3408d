using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so every test class runs in this one collection, one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

public static class TestEnv
{
	public static readonly string Root = FindRoot();

	/// <summary>Resets the engine stand-in and points it at the repo's resources and a new, empty persistent data folder.</summary>
	public static string Fresh()
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Root, "Assets", "Resources"));
		StandIn.Reset();
		return data;
	}

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (dir != null && !File.Exists(Path.Combine(dir, "Game.csproj")))
			dir = Path.GetDirectoryName(dir);
		return dir;
	}
}
