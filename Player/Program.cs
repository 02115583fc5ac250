// The start: what the Unity player does for Lost Keeper. It sets the paths, registers a builder for every scene,
// loads the first scene (or the one named on the command line) and runs frames until Application.Quit(), taking
// taps and keys from the console (Player.Tap).
// `--build-data` does the missing editor menu's part instead: the XML tables into Resources/Data/*.bytes.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Player.SetPaths();
		if (Array.IndexOf(args, "--build-data") >= 0)
			return Player.BuildData() ? 0 : 1;

		string first = Scenes.First;
		foreach (string arg in args)
		{
			if (!arg.StartsWith("--"))
				first = arg;
		}
		Scenes.Register();
		if (!Engine.HasScene(first))
		{
			Console.Error.WriteLine("no scene named " + first);
			return 1;
		}
		Console.CancelKeyPress += (sender, e) =>
		{
			e.Cancel = true;
			Application.Quit();
		};
		// the phone's taps and keys: one a line from the console, handled between frames
		ConcurrentQueue<string> taps = new ConcurrentQueue<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				taps.Enqueue(line);
		});
		reader.IsBackground = true;
		reader.Start();
		Engine.LoadSceneNow(first);
		DateTime next = DateTime.UtcNow;
		while (!Engine.QuitRequested)
		{
			string tap;
			while (taps.TryDequeue(out tap))
				Player.Tap(tap);
			Engine.Frame();
			next = next.AddSeconds(Engine.FixedStep);
			TimeSpan wait = next - DateTime.UtcNow;
			if (wait > TimeSpan.Zero)
				Thread.Sleep(wait);
		}
		return 0;
	}
}
