using System;
using System.IO;
using UnityEngine.Internal;
using Xunit;

// The stand-in engine is one process-wide world: tests that use it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fenrivel.Tests
{
	/// <summary>
	/// Starts each test from an empty world and a fresh data folder.
	/// </summary>
	public abstract class World
	{
		protected World()
		{
			UnityEngine.Debug.logEnabled = false;
			Engine.Reset();
			Engine.DataPath = Path.Combine(Path.GetTempPath(), "fenrivel-tests", Guid.NewGuid().ToString("N"));
		}
	}
}
