// The console host: Unity's part of the game. It loads the base scene with the PlayerPrefs file
// given as the first argument and runs the player's commands from standard input, one a line.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(args.Length > 0 ? args[0] : "PlayerPrefs");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Host.Command(line);
        }
    }
}
