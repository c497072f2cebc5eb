// The game keeps static state: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class FreshPlayerPrefs
{
	/// <summary>Every run starts from the config of a clean checkout: no PlayerPrefs file left by an earlier run.</summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Delete() { System.IO.File.Delete(UnityEngine.PlayerPrefs.fileName); }
}
