using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own data folder and a fresh engine.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string m_Dir = Path.Combine(Path.GetTempPath(), "dragon-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(m_Dir);
		Application.persistentDataPath = m_Dir;
		Host.Reset();
		FN.ObjectListClear();
		UnityEngine.Random.InitState(7);
	}

	/// <summary>The example's scene, started: one frame run, so every Start has been called.</summary>
	protected Scene Start()
	{
		Scene scene = Scene.Build(m_Dir);
		scene.Frames(1);
		return scene;
	}

	public void Dispose()
	{
		Assert.Empty(Host.errors);
		Host.Reset();
		try { Directory.Delete(m_Dir, true); } catch (IOException) { }
	}
}
