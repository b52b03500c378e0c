// Shared set-up: each test starts from a clean engine, an empty save folder and the boot scene that the start program builds.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	protected static readonly string dataPath = Path.Combine(Path.GetTempPath(), "GameTests-" + Environment.ProcessId);

	protected GameObject player => Boot.player;

	protected GameTest() {
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		EngineLoop.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		Directory.CreateDirectory(dataPath);
		UnityEngine.Random.InitState(1);
		Boot.Build();
		EngineLoop.Step(2);
	}

	public void Dispose() {
		EngineLoop.Reset();
	}
}
