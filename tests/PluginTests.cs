/*
 * Drives the plugin through Play.Run with a line of host commands, then checks the host's printed
 * output and the config file that Play.Config holds after the run. Each run starts from an empty
 * directory and a fresh load context, so one test's karma, config and statics never leak into
 * another. Parts cuts output at each echoed command so an assertion can target what one command
 * printed, and Charge reads the percentage out of a status line so charges can be compared across
 * statuses.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class PluginTests
{
    /// <summary>
    /// Splitting on the echoed "&gt; word\n" line means element 0 is everything before the first
    /// such command and element i runs from the i-th occurrence to the next; with two "status"
    /// words in the line, parts[1] holds the first status and the commands after it, and parts[2]
    /// the second.
    /// </summary>
    private static string[] Parts(string output, string word) => output.Split($"> {word}\n");

    /// <summary>
    /// Takes the digits and dots between "charge " and "%", so "charge 0.0%" gives 0; with no match
    /// the group is empty and float.Parse throws, failing the test.
    /// </summary>
    private static float Charge(string status) => float.Parse(Regex.Match(status, @"charge ([\d.]+)%").Groups[1].Value);

    [Fact]
    public void LoadLogsBindsRegistersAndLoads()
    {
        var output = Play.Run("load");
        Assert.Contains("[Fatal  :MithrixSlop] yuck ,.,,.", output);
        Assert.Contains("[R2API] effect ParentEggImpact registered", output);
        Assert.Contains("[R2API] projectile MassProjectilePrefab registered", output);
        // The regexes count asset loads by path shape: two character spawn cards and seven pattern
        // assets.
        Assert.Equal(2, Regex.Matches(output, @"loaded \S+/csc\w+\.asset").Count);
        Assert.Equal(7, Regex.Matches(output, @"loaded \S+Pattern\.asset").Count);
        // With no config file given, load writes the defaults.
        Assert.Contains("KarmaTotalMultiplier = 2", Play.Config);
        Assert.Contains("UseCurrentAIChallengerCapacityAsMultiplier = false", Play.Config);
        Assert.Contains("UseWithoutAI = false", Play.Config);
    }

    [Fact]
    public void ConfigReadsWhatTheUserWroteAndDefaultsToAIModsWhenThereAreSome()
    {
        Assert.Contains("multiplier 7", Play.Run("load stage status", "KarmaTotalMultiplier = 7"));
        // With no config but three AI mods, the capacity flag defaults to true.
        Play.Run("aimods 3 load");
        Assert.Contains("UseCurrentAIChallengerCapacityAsMultiplier = true", Play.Config);
    }

    [Theory]
    [InlineData("aimods 3 load", "1", "2")]
    [InlineData("load", "1", "1")]
    [InlineData("load", "99", "50")]
    public void ValidateKeepsTheMultiplierInItsRules(string words, string written, string kept)
    {
        // The capacity flag is written false so the written multiplier itself is what gets
        // validated; the trailing newline keeps "= 5" from matching "= 50". Cases: with AI mods, 1
        // is raised to 2; without, 1 is kept; 99 is lowered to 50.
        Play.Run(words, $"KarmaTotalMultiplier = {written}\nUseCurrentAIChallengerCapacityAsMultiplier = false");
        Assert.Contains($"KarmaTotalMultiplier = {kept}\n", Play.Config);
    }

    [Fact]
    public void MultiplierIsAIModsPlusOne()
    {
        // Three AI mods give a multiplier of 3 + 1 = 4, while max karma stays 10.
        Assert.Contains("[Status] karma 0, max 10, multiplier 4", Play.Run("aimods 3 load stage status"));
    }

    [Fact]
    public void MultiplierIsUntouchedWhileKarmaIsDisabled()
    {
        // KarmaDisabled turns karma off before Main runs, so the written 7 is ignored and the
        // multiplier stays 1.
        Assert.Contains("multiplier 1", Play.Run("load stage status", "KarmaTotalMultiplier = 7", nameof(Play.KarmaDisabled)));
    }

    [Fact]
    public void KarmaCapIsLifted()
    {
        Assert.Contains("[Status] karma 25, max 10", Play.Run("load stage karma 25 status"));
    }

    [Fact]
    public void UseWithoutAILeavesEveryHookOut()
    {
        // With UseWithoutAI true and no AI mods, karma 25 is held back to 10 and the icon shows no
        // overflow text.
        var output = Play.Run("load stage karma 25 status", "UseWithoutAI = true");
        Assert.Contains("[Status] karma 10, max 10, multiplier 1", output);
        Assert.Contains("karma icon 10, text none", output);
    }

    [Fact]
    public void KarmaIconShowsTheOverflowAsText()
    {
        // Karma 25 over a max of 10 shows the icon at 10 and the extra 15 as "+15"; at 5 there is
        // no text.
        Assert.Contains("karma icon 10, text +15", Play.Run("load stage karma 25 status"));
        Assert.Contains("karma icon 5, text none", Play.Run("load stage karma 5 status"));
    }

    [Fact]
    public void NotificationsUseThePluginsText()
    {
        var output = Play.Run("load stage karma 5 karma 25");
        Assert.Contains("[Chat] The Moon is disgusted by your slop.\n> karma\n[Chat] The Moon doesn't want to be tarnished by your slop.", output);
    }

    [Fact]
    public void OverflowSpawnsTheVolumeAndAPillarBelowEachPlayer()
    {
        // After "stage 2", two pillars are expected, at x 0 and x 5, one below each player; karma
        // 5 stays under the cap, so no volume is spawned.
        var output = Play.Run("load stage 2 karma 60");
        Assert.Contains("[Net] spawned ppEffect(Clone)", output);
        Assert.Contains("[Projectile] MassProjectilePrefab fired at (0.0, 0.0, 0.0)", output);
        Assert.Contains("[Projectile] MassProjectilePrefab fired at (5.0, 0.0, 0.0)", output);
        Assert.DoesNotContain("ppEffect", Play.Run("load stage karma 5"));
    }

    [Fact]
    public void NoPillarWithoutGroundWithin1000Units()
    {
        // HighPlayer lifts player 1 to height 2000 before the overflow, so the volume still spawns
        // but no pillar is fired.
        var output = Play.Run("load stage", body: nameof(Play.HighPlayer));
        Assert.Contains("[Net] spawned ppEffect(Clone)", output);
        Assert.DoesNotContain("[Projectile]", output);
    }

    [Fact]
    public void MassPillarDetonatesIntoBlastTelegraphAndFissure()
    {
        // Everything the tick printed comes from the pillar detonation: the effect, blast, lock
        // telegraph and fissure all share the pillar's origin.
        var tick = Parts(Play.Run("load stage karma 60 tick 2"), "tick")[1];
        Assert.Contains("[Effect] ImpactGoldGatTracer at (0.0, 0.0, 0.0)", tick);
        Assert.Contains("[Blast] 105 damage, radius 40, Linear falloff, at (0.0, 0.0, 0.0)", tick);
        Assert.Contains("[Net] spawned MassPillarLockTele(Clone) at (0.0, 0.0, 0.0)", tick);
        Assert.Contains("[Ult] FissurePattern from BrotherBody(Clone) at (0.0, 0.0, 0.0) toward CommandoBody(Clone)", tick);
    }

    [Fact]
    public void PillarsLockTheTeleporterUntilTheyCharge()
    {
        // The first status follows the detonation and is locked, with exactly one objective line
        // and a refused activation; after 30 more ticks the lock is gone and activation works.
        var parts = Parts(Play.Run("load stage 2 karma 60 tick 2 status activate tick 30 status activate"), "status");
        Assert.Contains("teleporter Idle, locked, lock on", parts[1]);
        Assert.Single(Regex.Matches(parts[1], @"\[Objective\] Complete the <style=cIsLunar>Pillar\(s\)</style>!"));
        Assert.Contains("cannot activate it (locked)", parts[1]);
        Assert.Contains("teleporter Idle, unlocked, lock none", parts[2]);
        Assert.DoesNotContain("[Objective]", parts[2]);
        Assert.Contains("activated it: charging", parts[2]);
    }

    [Fact]
    public void PillarsFreezeAChargingTeleporter()
    {
        // While locked, the ring uses a tinted copy of its material and the charge is the same at
        // the first and second status; after 30 ticks the shared white material is back and
        // charging has resumed.
        var parts = Parts(Play.Run("load stage activate tick 5 karma 60 tick 10 status tick 5 status tick 30 status"), "status");
        Assert.Contains("ring matTeleporterRangeIndicator(Clone), charge colour RGBA(0.675, 0.957, 0.988, 1.000)", parts[1]);
        Assert.Equal(Charge(parts[1]), Charge(parts[2]));
        Assert.Contains("ring matTeleporterRangeIndicator, charge colour RGBA(1.000, 1.000, 1.000, 1.000)", parts[3]);
        Assert.True(Charge(parts[3]) > Charge(parts[2]));
        Assert.Contains("Charging, locked, lock on, charge 0.0%", Play.Run("tick 10 status", body: nameof(Play.LockAsChargingStarts)));
        // A second stage with a second overflow must also end with the ring restored.
        var later = Play.Run("load stage activate tick 5 karma 60 tick 40 stage activate tick 5 karma 61 tick 40 status");
        Assert.Contains("ring matTeleporterRangeIndicator, charge colour RGBA(1.000, 1.000, 1.000, 1.000)", later);
    }

    [Fact]
    public void KillAboveTheCapFiresAPatternAtTheVictimsFeet()
    {
        // The victim stands at (0, 0, 20), and the pattern lands there; at karma 5 nothing fires.
        Assert.Matches(@"\[Ult\] \w+Pattern from BrotherBody\(Clone\) at \(0\.0, 0\.0, 20\.0\) toward CommandoBody\(Clone\)",
            Play.Run("load stage karma 60 kill"));
        Assert.DoesNotContain("[Ult]", Play.Run("load stage karma 5 kill"));
    }

    [Fact]
    public void LunarVictimAlwaysFires()
    {
        // Karma 11 alone fires nothing in this run, while a lunar victim at the same karma does.
        Assert.DoesNotContain("[Ult]", Play.Run("load stage karma 11 kill"));
        Assert.Contains("[Ult]", Play.Run("load stage karma 11 kill lunar"));
    }

    [Fact]
    public void BossBringsAChimeraOnAGroundNode()
    {
        var boss = Parts(Play.Run("load stage karma 60 boss tick 1"), "boss")[1];
        var at = Regex.Match(boss, @"\[Director\] csc(BeetleGuardAlly|ParentMinor) spawned on team Monster at \((-?\d+)\.0, 0\.0, (-?\d+)\.0\)");
        Assert.True(at.Success);
        // Every spawn axis must satisfy (axis + 105) % 30 == 0, i.e. lie on nodes at -105 + 30k;
        // for example -45 gives 60 % 30 = 0.
        Assert.All(new[] { at.Groups[2].Value, at.Groups[3].Value }, axis => Assert.Equal(0, (int.Parse(axis) + 105) % 30));
        Assert.DoesNotMatch("csc(BeetleGuardAlly|ParentMinor) spawned", Play.Run("load stage karma 5 boss tick 1"));
    }

    [Fact]
    public void DirectorSpawnBecomesLunarAndBringsAChimera()
    {
        // Over the cap the Lemurian becomes a Lunar elite and a chimera spawns too; below it, the
        // Fire elite passes through unchanged.
        var output = Play.Run("load stage karma 60 spawn");
        Assert.Contains("combat spawn of cscLemurian as Lunar elite", output);
        Assert.Matches("csc(BeetleGuardAlly|ParentMinor) spawned", output);
    }

    [Fact]
    public void BelowTheCapTheDirectorSpawnPassesThrough()
    {
        var output = Play.Run("load stage karma 5 spawn");
        Assert.Contains("combat spawn of cscLemurian as Fire elite", output);
        Assert.Contains("cscLemurian spawned", output);
        Assert.DoesNotMatch("csc(BeetleGuardAlly|ParentMinor) spawned", output);
    }

    [Fact]
    public void ChimeraIsBoostedRewardedAndBlasts()
    {
        // Group 2 is the spawn position, group 3 the inventory and rewards, and groups 4 and 5 the
        // effect and blast positions, which must equal the spawn position; each boost count equals
        // the karma of 60.
        var chimera = Regex.Match(Play.Run("load stage karma 60 spawn"), @"csc(BeetleGuardAlly|ParentMinor) spawned on team Monster at (\(.*?\)): (.*)\n\[Effect\] ImpactGoldGatTracer at (.*)\n\[Blast\] 105 damage, radius 40, Linear falloff, at (.*) for team Monster");
        Assert.True(chimera.Success);
        Assert.Equal("items [BoostDamage x60, BoostHp x60, BoostAttackSpeed x60], equipment AffixLunar, rewards 6 / 15 exp / 30 gold", chimera.Groups[3].Value);
        Assert.Equal(chimera.Groups[2].Value, chimera.Groups[4].Value);
        Assert.Equal(chimera.Groups[2].Value, chimera.Groups[5].Value);
    }

    [Fact]
    public void StageStartSpawnsTheHiddenBodyOnce()
    {
        // Two stage starts still give exactly one hidden body at height -500000.
        var output = Play.Run("load stage 2 stage");
        Assert.Single(Regex.Matches(output, @"\[Net\] spawned BrotherBody\(Clone\) at \(0\.0, -500000\.0, 0\.0\)"));
    }
}
