// The start: a console host doing the hosts' part for the plugin. It loads the plugin as BepInEx's
// chainloader does and plays the game's part (run, stage, players, karma, kills, spawns, the
// teleporter, frames), one word of its command line after another. See README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx;
using RoR2;
using RoR2.Navigation;
using RoR2.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// One KarmaManager serves the whole session: the karma word sets its value, and Status reads
    /// its multiplier, which passes through any On hooks added for GetEffectiveKarmaMultiplier.
    /// </summary>
    public static readonly KarmaManager karmaManager = new KarmaManager();
    /// <summary>
    /// stage is replaced by each stage word and destroyed along with its children. hud is made once
    /// and kept, so its KarmaIcon stays subscribed across stages.
    /// </summary>
    private static GameObject stage, hud;

    public static void Main(string[] args)
    {
        // Invariant culture keeps parsed numbers and printed floats and vectors the same on every
        // machine; for example, 12.5 never prints as 12,5.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Marks the process as the server, so code that checks NetworkServer.active takes its
        // server path.
        NetworkServer.active = true;
        var words = new Queue<string>(args);
        // Consumes the next word only if it parses as an int. The Dequeue comparison is always
        // true; it only pops the word inside the expression. With the words 'stage 2 tick', stage
        // gets 2. With 'stage tick', stage gets the fallback 1 and tick stays queued.
        int Number(int fallback) => words.Count > 0 && int.TryParse(words.Peek(), out var n) && words.Dequeue() != null ? n : fallback;
        while (words.Count > 0)
        {
            var word = words.Dequeue();
            Console.WriteLine($"> {word}");
            switch (word)
            {
                case "aimods":
                    // Adds the names AIMod1 to AIModN, with N defaulting to 1; for example,
                    // 'aimods 3' adds AIMod1, AIMod2 and AIMod3.
                    ThunderstoreInterface.ThunderstoreInterface.aigenMods.AddRange(Enumerable.Range(1, Number(1)).Select(i => $"AIMod{i}"));
                    break;
                case "load":
                    // The config path must be set before the plugin is created, because
                    // BaseUnityPlugin's constructor combines it into the plugin's .cfg path.
                    Paths.ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
                    new GameObject("BepInEx_Manager").AddComponent<MithrixSlop.MithrixSlop>();
                    break;
                case "stage":
                    Stage(Number(1));
                    break;
                case "karma":
                    karmaManager.SetKarmaServer(Number(0));
                    break;
                case "kill":
                    Kill(words.Count > 0 && words.Peek() == "lunar" && words.Dequeue() != null);
                    break;
                case "spawn":
                    // Needs a stage first, because it uses the stage's CombatDirector and player
                    // 1's body. The call goes through any On hooks on Spawn.
                    stage.GetComponent<CombatDirector>().Spawn(Card("RoR2/Base/Lemurian/cscLemurian.asset"), RoR2Content.Elites.Fire,
                        Player1().body.transform, DirectorCore.MonsterSpawnDistance.Standard, true, 1,
                        DirectorPlacementRule.PlacementMode.Approximate, false);
                    break;
                case "boss":
                    var teleporter = TeleporterInteraction.instance;
                    // Spawns a Titan 30 units past the teleporter on z, hands it to the boss hook
                    // chain, then runs one frame with a zero step.
                    teleporter.OnBossDirectorSpawnedMonsterServer(Spawn("RoR2/Base/Titan/cscTitanGolemPlains.asset",
                        teleporter.transform.position + new Vector3(0, 0, 30)));
                    PlayerLoop.Frame(0);
                    break;
                case "activate":
                    TeleporterInteraction.instance.OnInteractionBegin(Player1().body.gameObject);
                    break;
                case "tick":
                    // Runs ten frames of 0.1 for each second asked for; for example, 'tick 3' runs
                    // 30 frames.
                    int frames = Number(1) * 10;
                    for (int i = 0; i < frames; i++) PlayerLoop.Frame(0.1f);
                    break;
                case "status":
                    Status();
                    break;
                default:
                    // An unknown word ends the run with exit code 1, and the words after it are
                    // never read.
                    Console.Error.WriteLine($"unknown word '{word}'; words: aimods N, load, stage [P], karma N, kill [lunar], spawn, boss, activate, tick S, status");
                    Environment.ExitCode = 1;
                    return;
            }
        }
    }

    /// <summary>
    /// Throws when no player exists, for example before any stage or after 'stage 0'. So spawn,
    /// kill, activate and status need a stage with players.
    /// </summary>
    private static PlayerCharacterMasterController Player1() => PlayerCharacterMasterController.instances[0];

    /// <summary>
    /// Blocks until the asset has loaded.
    /// </summary>
    private static CharacterSpawnCard Card(string key) => Addressables.LoadAssetAsync<CharacterSpawnCard>(key).WaitForCompletion();

    /// <summary>
    /// Direct placement puts the master and its body at the exact position. Returns the master's
    /// GameObject.
    /// </summary>
    private static GameObject Spawn(string card, Vector3 position) =>
        DirectorCore.instance.TrySpawnObject(new DirectorSpawnRequest(Card(card),
            new DirectorPlacementRule { placementMode = DirectorPlacementRule.PlacementMode.Direct, position = position }, RoR2Application.rng));

    /// <summary>A stage with ground nodes, the teleporter and P living players; it starts on the first frame.</summary>
    private static void Stage(int players)
    {
        // The run is made once and kept across stages, so lastCachedKarma survives a new stage.
        Run.instance ??= new Run();
        // Old bodies are destroyed here. Old masters go with the stage, since they are its
        // children.
        foreach (var player in PlayerCharacterMasterController.instances.ToList())
            if (player.body) Object.Destroy(player.body.gameObject);
        if (stage) Object.Destroy(stage);
        stage = new GameObject("Stage", typeof(SceneInfo), typeof(CombatDirector));
        var nodes = ScriptableObject.CreateInstance<NodeGraph>();
        // Builds an 8 by 8 grid of 64 nodes, 30 apart. x and z each run from -4 to 3, so node
        // positions run from -105 to 105.
        nodes.nodes = (from x in Enumerable.Range(-4, 8) from z in Enumerable.Range(-4, 8)
            select new NodeGraph.Node { position = new Vector3(x * 30 + 15, 0, z * 30 + 15) }).ToArray();
        stage.GetComponent<SceneInfo>().groundNodes = nodes;

        var teleporter = new GameObject("Teleporter");
        teleporter.transform.SetParent(stage.transform);
        teleporter.transform.position = new Vector3(0, 0, 60);
        var parent = teleporter.transform;
        // Builds the parts as a chain, each under the one before, so the whole path resolves with
        // one Transform.Find from the teleporter.
        foreach (var part in "TeleporterBaseMesh/BuiltInEffects/ChargingEffect/BetweenProngs/Loop".Split('/'))
        {
            var child = new GameObject(part);
            child.transform.SetParent(parent, false);
            parent = child.transform;
        }
        var ring = new GameObject("RadiusIndicator", typeof(MeshRenderer));
        // Status prints this material's name, so any swap of the ring's material shows there.
        ring.GetComponent<MeshRenderer>().material = new Material("matTeleporterRangeIndicator");
        ring.transform.SetParent(teleporter.transform, false);
        var zone = teleporter.AddComponent<HoldoutZoneController>();
        // The zone stays off until activate enables it, so no charge builds before then. With 90 s
        // as the duration, it charges 1/90 per second.
        zone.enabled = false;
        zone.baseChargeDuration = 90;
        zone.radiusIndicator = ring.transform;
        teleporter.AddComponent<ChargeIndicatorController>();
        teleporter.AddComponent<TeleporterInteraction>();

        for (int i = 0; i < players; i++)
        {
            var masterObject = new GameObject($"Player{i + 1}Master", typeof(CharacterMaster), typeof(Inventory), typeof(PlayerCharacterMasterController));
            masterObject.transform.SetParent(stage.transform);
            var master = masterObject.GetComponent<CharacterMaster>();
            master.bodyPrefab = BodyCatalog.FindBodyPrefab("CommandoBody");
            master.teamIndex = TeamIndex.Player;
            // Bodies stand 5 apart on x, starting at the origin.
            master.SpawnBody(new Vector3(i * 5, 0, 0), Quaternion.identity);
        }
        // Made once. Its KarmaIcon hears karma changes while it is enabled, and Status looks for
        // Holder/Addition under it.
        if (!hud)
        {
            hud = new GameObject("KarmaIcon");
            new GameObject("Holder").transform.SetParent(hud.transform);
            hud.AddComponent<KarmaIcon>();
        }
        // Added last so that its Start, which raises onStageStartGlobal, sees the finished stage.
        // The Frame call runs that first frame.
        stage.AddComponent<Stage>();
        PlayerLoop.Frame(0);
    }

    private static void Kill(bool lunar)
    {
        // Spawns a Lemurian 20 units ahead of player 1 on z, made a lunar elite by its equipment
        // when asked. The death event names player 1's body as the attacker. Only the body is
        // destroyed; its master stays.
        var victim = Spawn("RoR2/Base/Lemurian/cscLemurian.asset", Player1().body.transform.position + new Vector3(0, 0, 20))
            .GetComponent<CharacterMaster>();
        if (lunar)
            victim.inventory.SetEquipment(new EquipmentState(RoR2Content.Equipment.AffixLunar.equipmentIndex, default, 1, false), 0);
        Console.WriteLine($"[Host] player 1 kills {victim.GetBodyObject().name} ({victim.inventory})");
        GlobalEventManager.OnCharacterDeath(new DamageReport { victimBody = victim.GetBody(), attacker = Player1().body.gameObject });
        Object.Destroy(victim.GetBodyObject());
    }

    private static void Status()
    {
        Console.WriteLine($"[Status] karma {Run.instance.lastCachedKarma}, max {KarmaManager.maxKarma}, multiplier {karmaManager.GetEffectiveKarmaMultiplier()}");
        // Find gives null when no Holder/Addition child exists, and then 'none' is printed.
        var addition = hud.transform.Find("Holder/Addition")?.GetComponent<HGTextMeshProUGUI>();
        Console.WriteLine($"[Status] karma icon {hud.GetComponent<KarmaIcon>().karma}, text {(addition ? addition.text : "none")}");
        var teleporter = TeleporterInteraction.instance;
        var zone = teleporter.holdoutZoneController;
        // The lock counts as on while a child named purchaseLockBlue(Clone) sits under the
        // teleporter.
        Console.WriteLine($"[Status] teleporter {teleporter.activationState}, {(teleporter.locked ? "locked" : "unlocked")}, " +
            $"lock {(teleporter.transform.Find("purchaseLockBlue(Clone)") ? "on" : "none")}, charge {zone.charge * 100:F1}%, " +
            $"ring {zone.radiusIndicator.GetComponent<MeshRenderer>().material.name}, charge colour {teleporter.teleporterChargeIndicatorController.spriteChargingColor}");
        // Prints one line per objective source collected for player 1's master.
        foreach (var line in ObjectivePanelController.CollectObjectives(Player1().master)) Console.WriteLine($"[Objective] {line}");
    }
}
