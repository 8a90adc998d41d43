// The start: loads the scene, then reads commands, one a line, and runs the game at 30 frames a
// second of game time. The end of input, or Application.Quit, ends the run as Unity quits.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

var scene = new Scene(args.Contains("--amazon"), args.Contains("--quick-restart"));
Console.WriteLine("commands: wait S, touch X Y, click play|more|less|share|scores|moregames, back, pause, resume, show");
string line;
while (!Engine.quitting && (line = Console.ReadLine()) != null)
{
	var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	var n = w.Skip(1).Select(a => float.TryParse(a, CultureInfo.InvariantCulture, out var f) ? f : float.NaN).ToArray();
	bool Numbers(int count) => n.Length == count && !n.Any(float.IsNaN);
	switch (w.Length == 0 ? "" : w[0])
	{
		case "": break;
		case "wait" when Numbers(1): scene.Wait(n[0]); break;
		case "touch" when Numbers(2): Engine.Touch(n[0], n[1]); break;
		case "click" when w.Length == 2: Console.WriteLine(scene.Click(w[1])); break;
		case "back": Engine.Back(); break;
		case "pause": Engine.Pause(true); break;
		case "resume": Engine.Pause(false); break;
		case "show": Console.Write(scene.Show()); break;
		default: Console.WriteLine("unknown command: " + line); break;
	}
}
Engine.Quit();
