using System;
using System.Globalization;
using UnityStandIn;
using SELSALIO.Config;

/// <summary>
/// Starts a target as the Unity player would: builds the scene and runs the player loop until the
/// application quits or, with --seconds N, for N seconds.
/// Usage: dotnet run --project player -- [target] [--seconds N]; the target defaults to durak.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string target = "durak";
        double seconds = 0;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seconds" && i + 1 < args.Length)
                seconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
            else
                target = args[i];
        }

        if (LGConfig.application(target) == null)
        {
            Console.Error.WriteLine("unknown target '" + target + "'");
            return 2;
        }

        PlayerScene.build(target);
        StandInPlayer.Run(seconds);
        return 0;
    }
}
