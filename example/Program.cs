/*
 * Requires a save folder as the first argument and otherwise prints usage and returns 2; then
 * plays commands from standard input and returns 0.
 */
using System;

/// <summary>dotnet run --project example -- SAVE_DIR [--editor] &lt; commands.txt</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1 || args[0].StartsWith("--"))
        {
            Console.Error.WriteLine("usage: example SAVE_DIR [--editor] [--google NAME ID_TOKEN IMAGE_URL | --no-google] [--facebook ID NAME TOKEN | --no-facebook] < commands.txt");
            return 2;
        }
        Host.Play(args, Console.In);
        return 0;
    }
}
