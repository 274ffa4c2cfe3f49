// The start: boots the game as the title scene would and runs the frame loop until Application.Quit.
// Each line on standard input is player input: "key <KeyCode>", "tap <GameObject name>", "wait <seconds>".
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	static string s_lastScreen = "";

	// The host's display: the texts on screen (active TextMeshes), printed when they change.
	static void ShowScreen()
	{
		List<string> texts = new List<string>();
		foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			if (!string.IsNullOrEmpty(mesh.text)) texts.Add((mesh.transform.parent != null ? mesh.transform.parent.name + "/" : "") + mesh.name + ": " + mesh.text.Replace("\n", " "));
		string screen = string.Join(" | ", texts);
		if (screen != s_lastScreen) Console.WriteLine("[" + Application.loadedLevelName + "] " + (screen == "" ? "(no text)" : screen));
		s_lastScreen = screen;
	}

	public static int Main()
	{
		Boot.Start();
		Host.Run(1f);
		ShowScreen();
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
			if (parts.Length < 2) continue;
			KeyCode key;
			if (parts[0] == "key" && Enum.TryParse(parts[1], out key)) Host.PressKey(key);
			else if (parts[0] == "tap")
			{
				GameObject go = GameObject.Find(parts[1]);
				if (go == null) { Console.WriteLine("No object named " + parts[1]); continue; }
				Host.Tap(go);
			}
			else if (parts[0] == "wait") { Host.Run(float.Parse(parts[1], CultureInfo.InvariantCulture)); ShowScreen(); continue; }
			else { Console.WriteLine("Unknown input: " + line); continue; }
			Host.Run(0.5f);
			ShowScreen();
		}
		if (!Host.QuitRequested) Host.Run(1f);
		Console.WriteLine(Host.QuitRequested ? "Application.Quit" : "End of input");
		return 0;
	}
}
