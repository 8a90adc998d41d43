// Stand-in for the native share plug-in: prints the share sheet that the phone would open.
using System;
using System.IO;

public static class ImageShare
{
	public static void Share(string imagePath, string text, string subject) =>
		Console.WriteLine("[share] " + subject + ": " + text + " | image " + imagePath + (File.Exists(imagePath) ? " (there)" : " (missing)"));
}
