// Starts Piano II: loads the scene, then reads commands, one a line, and prints the screen after each.
using System;
using UnityEngine;

Game game = Game.Build();
Console.WriteLine(game.Screen());
string line;
while(!Host.quit && (line = Console.ReadLine()) != null){
	if(line.Trim() == "") continue;
	// Piped input is echoed, so a transcript shows each command above its screen.
	if(Console.IsInputRedirected) Console.WriteLine("> " + line);
	try {
		Console.WriteLine(game.Do(line));
	} catch(Exception e) when(e is FormatException || e is IndexOutOfRangeException){
		Console.WriteLine(Game.commands);
	}
}
