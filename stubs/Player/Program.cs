// The start: a stand-in for the Unity player. It does the player's part for the boot scene and
// no more: it creates the boot object (ControlTower with its FontCon, whose font arrays the boot
// scene would wire), runs frames until Application.Quit or a frame limit, and the log that the
// code writes goes to standard output. Usage: dotnet run --project stubs/Player [maxFrames]
using System;
using System.Reflection;
using UnityEngine;

namespace Start
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 600;

			// FontCon comes first: ControlTower.Awake reads it as soon as ControlTower is added.
			GameObject boot = new GameObject("ControlTower");
			FontCon fontCon = boot.AddComponent<FontCon>();
			foreach (string res in new[] { "_1080p", "_640p", "_480p" })
			{
				SetFonts(fontCon, res, 4);
				SetFonts(fontCon, res + "Num", 3);
			}
			boot.AddComponent<ControlTower>();

			int frames = StandIn.Run(maxFrames);
			Console.WriteLine("[player] " + frames + " frames, " + (StandIn.HasQuit ? "quit" : "frame limit")
				+ ", level \"" + Application.loadedLevelName + "\"");
			return 0;
		}

		static void SetFonts(FontCon fontCon, string field, int count)
		{
			Font[] fonts = new Font[count];
			for (int i = 0; i < count; i++)
				fonts[i] = new Font();
			typeof(FontCon).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(fontCon, fonts);
		}
	}
}
