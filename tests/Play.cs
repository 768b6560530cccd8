using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example host on a line of words, as a user would, in an empty working directory and in a
/// fresh copy of the host, the plugin and the stand-ins, so that no run sees another's statics.
/// </summary>
public static class Play
{
    /// <summary>The config file as the last run left it.</summary>
    public static string Config;

    public static string Run(string words, string config = null, string body = nameof(Words))
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var cfg = Path.Combine(dir, "BepInEx", "config", "zzz.torbevel.MithrixSlop.cfg");
        if (config != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(cfg));
            File.WriteAllText(cfg, "[General]\n" + config + "\n");
        }
        var output = new StringWriter();
        var stdout = Console.Out;
        var cwd = Directory.GetCurrentDirectory();
        var context = new Fresh();
        Console.SetOut(output);
        Directory.SetCurrentDirectory(dir);
        try
        {
            context.LoadFromAssemblyName(typeof(Play).Assembly.GetName()).GetType(nameof(Play)).GetMethod(body)
                .Invoke(null, BindingFlags.DoNotWrapExceptions, null, new object[] { words.Split(' ') }, null);
        }
        finally
        {
            Console.SetOut(stdout);
            Directory.SetCurrentDirectory(cwd);
            context.Unload();
            Config = File.Exists(cfg) ? File.ReadAllText(cfg) : null;
            Directory.Delete(dir, true);
        }
        return output.ToString();
    }

    public static void Words(string[] words) => Host.Main(words);

    public static void KarmaDisabled(string[] words)
    {
        Host.karmaManager.isKarmaEnabled = false;
        Host.Main(words);
    }

    /// <summary>The words, then player 1 is lifted 2000 units above the ground and karma overflows.</summary>
    public static void HighPlayer(string[] words)
    {
        Host.Main(words);
        PlayerCharacterMasterController.instances[0].body.transform.position = new Vector3(0, 2000, 0);
        Host.Main(new[] { "karma", "60" });
    }

    /// <summary>Charging starts with nobody in the zone yet, so pillars lock it at a charge of 0; then the words.</summary>
    public static void LockAsChargingStarts(string[] words)
    {
        Host.Main("load stage activate".Split(' '));
        TeleporterInteraction.instance.holdoutZoneController.enabled = false;
        Host.Main("karma 60 tick 2".Split(' '));
        TeleporterInteraction.instance.holdoutZoneController.enabled = true;
        Host.Main(words);
    }

    private class Fresh : AssemblyLoadContext
    {
        public Fresh() : base(isCollectible: true) { }

        protected override Assembly Load(AssemblyName name) =>
            name.Name is "example" or "MithrixSlop" or "Stubs" or "tests"
                ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"))
                : null;
    }
}
