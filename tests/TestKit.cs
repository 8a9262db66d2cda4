// Test helpers: a fresh world on an empty PlayerPrefs file, and a restart that keeps the file.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class TestKit
{
	/// <summary>A new game on a new save: empty world, empty PlayerPrefs file, no singletons.</summary>
	public static void Fresh()
	{
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".prefs");
		File.Delete(PlayerPrefs.path);
		Restart();
	}

	/// <summary>A new process on the same PlayerPrefs file: the engine starts afresh and the game's
	/// static singletons are gone, as they would be in a new process.</summary>
	public static void Restart()
	{
		foreach (Type t in typeof(GameManager).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
		}
		Host.Reset();
	}
}
