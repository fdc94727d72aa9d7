using System;
using System.Globalization;
using UnityEngine;

// The start: plays Unity's part for the game's scripts. Reads commands from standard input, with
// points in pixels from the top left:
//   frames N                  runs N frames of 1/30 s
//   tap X Y                   presses and releases at a point
//   swipe X1 Y1 X2 Y2         drags from one point to the other
//   screen                    tells what is on screen
// The engine's log, the speaker and the game network write their lines as they come.
Scene.Build();
string line;
while ((line = Console.ReadLine()) != null) {
	string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (word.Length == 0) continue;
	float[] n = Array.ConvertAll(word[1..], s => float.Parse(s, CultureInfo.InvariantCulture));
	switch (word[0]) {
	case "frames":
		Scene.Frames((int)n[0]);
		break;
	case "tap":
		Scene.Tap(n[0], n[1]);
		break;
	case "swipe":
		Scene.Swipe(n[0], n[1], n[2], n[3]);
		break;
	case "screen":
		foreach (string shown in Host.Describe()) Console.WriteLine(shown);
		break;
	default:
		Console.WriteLine("unknown command: " + line);
		break;
	}
}
