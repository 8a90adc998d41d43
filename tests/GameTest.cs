using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a fresh scene, built by the start's own builder: the game's and the engine's
// statics are set back as at launch, PlayerPrefs start empty, and what the phone shows is captured.
public abstract class GameTest
{
	static readonly (FieldInfo field, object value)[] launch = typeof(GameManagerScript).Assembly.GetTypes()
		.Where(t => !t.ContainsGenericParameters)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(f => !f.IsLiteral && !f.IsInitOnly)
		.Select(f => (f, f.GetValue(null))).ToArray();

	protected readonly StringWriter output = new();

	protected GameTest()
	{
		foreach (var (field, value) in launch)
			field.SetValue(null, value is Array a ? a.Clone() : value is IEnumerable and not string ? Activator.CreateInstance(value.GetType()) : value);
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		Console.SetOut(output);
	}
}
