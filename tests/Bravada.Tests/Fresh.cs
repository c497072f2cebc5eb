using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

/// <summary>Each test plays a fresh game, as a new start of the program would: the game keeps its state in statics
/// (one set a process), so the test runs again in a load context of its own, with fresh copies of the game (Bravada),
/// the stand-in, the start and the tests.</summary>
static class Fresh
{
	class Game : AssemblyLoadContext
	{
		public Game() : base(true) { }
		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return name.Name == "Bravada" || name.Name == "UnityEngine" || name.Name == "Play" || name.Name == "Bravada.Tests" ? LoadFromAssemblyPath(path) : null;
		}
	}

	/// <summary>True once the calling test has run in a fresh game (the caller then returns); false in that game.</summary>
	public static bool Elsewhere(object test, [CallerMemberName] string method = null)
	{
		if (AssemblyLoadContext.GetLoadContext(typeof(Fresh).Assembly) != AssemblyLoadContext.Default) return false;
		Game game = new Game();
		try
		{
			Type type = game.LoadFromAssemblyPath(typeof(Fresh).Assembly.Location).GetType(test.GetType().FullName);
			object instance = Activator.CreateInstance(type);
			try { type.GetMethod(method).Invoke(instance, null); }
			finally { if (instance is IDisposable) ((IDisposable)instance).Dispose(); }
		}
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		finally { game.Unload(); }
		return true;
	}
}
