using System;
using System.Collections;
using System.Collections.Generic;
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
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		Console.SetOut(output);
		Relaunch();
	}

	// As a new launch of the app: the statics as they start.
	protected static void Relaunch()
	{
		foreach (var (field, value) in launch)
			field.SetValue(null, value is Array a ? a.Clone() : value is IEnumerable and not string ? Activator.CreateInstance(value.GetType()) : value);
	}

	protected static List<LaneConfigScript> Lanes() => Engine.Live<LaneConfigScript>().Where(l => !l.player.attractMode).ToList();

	protected static void StartGame(Scene scene)
	{
		scene.Click("play");
		scene.Wait(3.5f);
	}

	// Plays as a person would until the condition holds: with jump, taps a lane shortly before its
	// ninja reaches an obstacle; without, leaves the ninjas alone.
	protected static void Play(Scene scene, Func<bool> until, bool jump = true)
	{
		for (int frame = 0; !until(); frame++)
		{
			Assert.True(frame < 30 * 60, "the condition did not come within a minute");
			foreach (var lane in Lanes())
				if (jump && lane.GetComponentInChildren<ObstacleGenerator>().GetObstacles().Any(o => o.position.x - lane.player.transform.position.x is > .7f and < .85f))
					Engine.Touch(240, (lane.touchStartY + lane.touchEndY) / 2);
			scene.Wait(Scene.FrameTime);
		}
	}

	protected static void GameOver(Scene scene)
	{
		StartGame(scene);
		Play(scene, () => PlayerScript.die, jump: false);
		scene.Wait(3.5f);
	}
}
