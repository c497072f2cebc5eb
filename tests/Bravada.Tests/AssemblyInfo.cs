// The game keeps static state: tests run one at a time, the test classes always in the same order (by name).
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ByName", "Bravada.Tests")]

public class ByName : ITestCollectionOrderer
{
	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
	{
		return collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
	}
}

static class FreshPlayerPrefs
{
	/// <summary>Every run starts from the config of a clean checkout: no PlayerPrefs file left by an earlier run.</summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Delete() { System.IO.File.Delete(UnityEngine.PlayerPrefs.fileName); }
}
