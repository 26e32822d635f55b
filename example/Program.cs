using System;
using UnityEngine;

// The start: launch options play the build settings, then typed commands drive the loop.
public static class Program {

    public static int Main(string[] args) {
        string first = Start(args);
        Host.LoadScene(first);
        Commands commands = new Commands(Console.Out);
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null) {
            commands.Run(line);
        }
        Host.End();
        return 0;
    }

    // Reads the launch options, registers the scenes and returns the first scene's name.
    public static string Start(string[] args) {
        string first = "village";
        for (int i = 0; i < args.Length; i++) {
            switch (args[i]) {
                case "--scene": first = args[++i]; break;
                case "--dev": MasterPlayerPrefs.isDevMode = true; MasterPlayerPrefs.isCheatsEnabled = true; break;
                case "--mode": CampaignMap.gameMode = (CampaignMap.GameMode)Enum.Parse(typeof(CampaignMap.GameMode), args[++i], true); break;
                case "--seed": Host.seed = int.Parse(args[++i]); break;
                default: Console.WriteLine("unknown option: " + args[i]); break;
            }
        }
        Scenes.Register();
        return first;
    }
}
