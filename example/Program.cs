/*
 * Starts the plug-in as the loader does and plays the game's part: each line read from standard
 * input is key names and/or seconds to hold them (or a rich presence state), then the screen is
 * printed. At the end of input the game exits, which saves the chosen class.
 */
using System;
using UnityEngine;

Host.Start(args.Length > 0 ? args[0] : null);
Console.Write(Host.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    Host.RunLine(line);
    Console.Write(Host.Screen());
}
Engine.Quit();
