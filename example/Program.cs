using UnityEngine;

// The host program: loads the Menu scene and takes the player's input as typed commands.
public static class Program
{
    public static void Main(string[] args)
    {
        int seedIndex = System.Array.IndexOf(args, "--seed");
        if (seedIndex >= 0 && seedIndex + 1 < args.Length)
        {
            Random.InitState(int.Parse(args[seedIndex + 1]));
        }
        Shell shell = Shell.Start();
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            if (!shell.Execute(line))
            {
                break;
            }
        }
        Host.Quit();
    }
}
