using System;
using System.Linq;
using Play;

// Builds one game's scene and plays it from commands typed one a line, until the game is over (see README.md).
if (args.Length == 0)
{
    Console.WriteLine("usage: dotnet run --project examples/Play -- SCENE [--seed N]");
    Console.WriteLine("scenes: " + string.Join(", ", Scenes.All.Keys));
    return 0;
}
int seed = 1;
int at = Array.IndexOf(args, "--seed");
if (at >= 0 && (at + 1 >= args.Length || !int.TryParse(args[at + 1], out seed)))
{
    Console.Error.WriteLine("--seed needs a whole number");
    return 2;
}
if (!Scenes.All.ContainsKey(args[0]))
{
    Console.Error.WriteLine("no scene " + args[0] + "; scenes: " + string.Join(", ", Scenes.All.Keys));
    return 2;
}
var host = Host.Load(args[0], seed, Console.Out);
string line;
while (host.Ending == null && (line = Console.ReadLine()) != null && line.Trim() != "quit")
    host.Command(line);
return 0;
