// Stand-in for the game (RoR2 and its UI, Projectile and Navigation parts) and its character
// controller library: karma, the run, stages, players, bodies, directors, the teleporter, holdout
// zones, projectiles and the objective panel, with a catalog of blank placeholder assets. Attacks,
// effects and spawns print what they do instead of playing out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KinematicCharacterController;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour { }
}

namespace RoR2
{
    public enum TeamIndex { None = -1, Neutral, Player, Monster, Lunar }

    public enum HullClassification { Human, Golem, BeetleQueen }

    public enum EquipmentIndex { None = -1, AffixLunar, AffixRed }

    public enum AttackerFiltering { Default }

    public enum DamageColorIndex { Default }

    public struct ProcChainMask { }

    public struct LayerIndex
    {
        public static readonly LayerIndex world = new LayerIndex();
        public LayerMask mask;
    }

    public class Xoroshiro128Plus
    {
        private readonly System.Random random;

        /// <summary>
        /// Numbers come from System.Random seeded with the seed cast to int, so a given seed yields
        /// different values than the game's xoroshiro128+ generator.
        /// </summary>
        public Xoroshiro128Plus(ulong seed) => random = new System.Random((int)seed);

        public float RangeFloat(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class RoR2Application
    {
        public static Xoroshiro128Plus rng = new Xoroshiro128Plus(1);
    }

    public class Run
    {
        public static Run instance;
        public int lastCachedKarma;
        public Xoroshiro128Plus spawnRng = new Xoroshiro128Plus(0);
        public float fixedTime => Time.fixedTime;
        /// <summary>
        /// Fixed at 2.5 in this stub. In the game the coefficient rises as the run goes on.
        /// </summary>
        public float compensatedDifficultyCoefficient = 2.5f;

        public struct FixedTimeStamp
        {
            public FixedTimeStamp(float t) => this.t = t;
            public readonly float t;
        }
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static string GetString(string token) => strings.TryGetValue(token, out var text) ? text : token;
    }

    public class KarmaManager
    {
        public static int maxKarma = 10;
        public static event Action<KarmaManager, int> onKarmaChangedServer;
        internal static event Action<KarmaManager, int> onKarmaChangedClient;

        /// <summary>SetKarmaServer's clamp, as the IL hook sees it: the new karma and its cap.</summary>
        internal static Collection<Instruction> setKarmaServerIL = SetKarmaServerBody();

        internal static Collection<Instruction> SetKarmaServerBody() => new Collection<Instruction>
        {
            Instruction.Create(OpCodes.Ldarg_1),
            Instruction.Create(OpCodes.Ldsfld, new FieldReference(nameof(maxKarma),
                new TypeReference("System", "Int32", null, null), new TypeReference("RoR2", "KarmaManager", null, null))),
        };

        public bool isKarmaEnabled { get; set; } = true;

        public int GetEffectiveKarmaMultiplier() => On.RoR2.KarmaManager.Chain(self => 1)(this);

        public void SetKarmaServer(int newKarma)
        {
            var cap = setKarmaServerIL.First(i => i.OpCode == OpCodes.Ldsfld || i.OpCode == OpCodes.Ldc_I4);
            newKarma = Math.Clamp(newKarma, 0, cap.OpCode == OpCodes.Ldc_I4 ? (int)cap.Operand : maxKarma);
            if (newKarma > Run.instance.lastCachedKarma)
                Console.WriteLine("[Chat] " + Language.GetString(newKarma >= maxKarma
                    ? "NOTIFICATION_KARMA_INCREASED_MAXKARMA"
                    : "NOTIFICATION_KARMA_INCREASED"));
            Run.instance.lastCachedKarma = newKarma;
            onKarmaChangedServer?.Invoke(this, newKarma);
            onKarmaChangedClient?.Invoke(this, newKarma);
        }
    }

    public class Stage : MonoBehaviour
    {
        public static event Action<Stage> onStageStartGlobal;

        private void Start() => onStageStartGlobal?.Invoke(this);
    }

    public class SceneInfo : MonoBehaviour
    {
        public static SceneInfo instance;
        public Navigation.NodeGraph groundNodes;

        private void OnEnable() => instance = this;
    }

    public static class Util
    {
        /// <summary>The world is flat ground at y = 0.</summary>
        public static bool CharacterRaycast(GameObject bodyObject, Ray ray, out RaycastHit hitInfo, float maxDistance,
            LayerMask layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            float distance = ray.direction.y < 0 ? ray.origin.y / -ray.direction.y : -1;
            hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance };
            return distance >= 0 && distance <= maxDistance;
        }

        /// <summary>
        /// The master is ignored in this stub, so luck never changes the roll. The game counts the
        /// master's luck.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster) =>
            RoR2Application.rng.RangeFloat(0, 100) < percentChance;
    }

    public class CharacterBody : MonoBehaviour
    {
        public CharacterMaster master;
        /// <summary>
        /// Fixed stats in this stub. The game recalculates damage and crit from level, items and
        /// buffs.
        /// </summary>
        public float damage = 12;
        public float crit = 1;
        public Inventory inventory => master ? master.inventory : null;
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public Vector3 footPosition => transform.position;
        public Vector3 corePosition => transform.position + new Vector3(0, 1);

        private void Start()
        {
            if (master) master.OnBodyStart(this);
        }
    }

    public class InputBankTest : MonoBehaviour
    {
        public Vector3 aimOrigin => transform.position + new Vector3(0, 1.5f);
    }

    public class CharacterMotor : MonoBehaviour { }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex;
        private GameObject bodyInstance;
        public event Action<CharacterBody> onBodyStart;
        public Inventory inventory => GetComponent<Inventory>();

        public GameObject GetBodyObject() => bodyInstance;
        public CharacterBody GetBody() => bodyInstance ? bodyInstance.GetComponent<CharacterBody>() : null;

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            bodyInstance = Object.Instantiate(bodyPrefab, position, rotation);
            var body = bodyInstance.GetComponent<CharacterBody>();
            body.master = this;
            return body;
        }

        internal void OnBodyStart(CharacterBody body) => onBodyStart?.Invoke(body);
    }

    public class PlayerCharacterMasterController : MonoBehaviour
    {
        public static readonly List<PlayerCharacterMasterController> instances = new List<PlayerCharacterMasterController>();
        public CharacterMaster master => GetComponent<CharacterMaster>();
        public CharacterBody body => master.GetBody();

        private void OnEnable() => instances.Add(this);
        private void OnDisable() => instances.Remove(this);
    }

    public class Inventory : MonoBehaviour
    {
        private Dictionary<string, int> items;
        public EquipmentIndex currentEquipmentIndex { get; private set; } = EquipmentIndex.None;

        public void GiveItemPermanent(ItemDef itemDef, int count)
        {
            items ??= new Dictionary<string, int>();
            items[itemDef.name] = items.TryGetValue(itemDef.name, out var had) ? had + count : count;
        }

        /// <summary>
        /// Only the equipment index is kept: the slot is ignored, and EquipmentState drops its
        /// charge time, charges and disabled flag. The game stores a full state per slot.
        /// </summary>
        public void SetEquipment(EquipmentState equipmentState, uint slot) => currentEquipmentIndex = equipmentState.equipmentIndex;

        public override string ToString() =>
            $"items [{string.Join(", ", (items ?? new Dictionary<string, int>()).Select(item => $"{item.Key} x{item.Value}"))}], equipment {currentEquipmentIndex}";
    }

    public struct EquipmentState
    {
        public readonly EquipmentIndex equipmentIndex;

        public EquipmentState(EquipmentIndex equipmentIndex, Run.FixedTimeStamp chargeFinishTime, byte charges, bool isDisabled) =>
            this.equipmentIndex = equipmentIndex;
    }

    public class ItemDef : ScriptableObject { }

    public class EquipmentDef : ScriptableObject
    {
        public EquipmentIndex equipmentIndex;
    }

    public class EliteDef : ScriptableObject
    {
        public EquipmentDef eliteEquipmentDef;
    }

    public static class RoR2Content
    {
        public static class Items
        {
            public static readonly ItemDef BoostDamage = new ItemDef { name = nameof(BoostDamage) };
            public static readonly ItemDef BoostHp = new ItemDef { name = nameof(BoostHp) };
            public static readonly ItemDef BoostAttackSpeed = new ItemDef { name = nameof(BoostAttackSpeed) };
        }

        public static class Equipment
        {
            public static readonly EquipmentDef AffixLunar = new EquipmentDef { name = nameof(AffixLunar), equipmentIndex = EquipmentIndex.AffixLunar };
            public static readonly EquipmentDef AffixRed = new EquipmentDef { name = nameof(AffixRed), equipmentIndex = EquipmentIndex.AffixRed };
        }

        public static class Elites
        {
            public static readonly EliteDef Lunar = new EliteDef { name = nameof(Lunar), eliteEquipmentDef = Equipment.AffixLunar };
            public static readonly EliteDef Fire = new EliteDef { name = nameof(Fire), eliteEquipmentDef = Equipment.AffixRed };
        }
    }

    public class DamageReport
    {
        public CharacterBody victimBody;
        public GameObject attacker;
    }

    public static class GlobalEventManager
    {
        public static event Action<DamageReport> onCharacterDeathServer;

        /// <summary>
        /// Only raises onCharacterDeathServer in this stub. The game's version also runs on-kill
        /// item effects.
        /// </summary>
        public static void OnCharacterDeath(DamageReport damageReport) => onCharacterDeathServer?.Invoke(damageReport);
    }

    public class BrotherUltPattern : ScriptableObject { }

    public static class BrotherUltUtils
    {
        public struct BrotherUltContext
        {
            public GameObject owner;
            public GameObject target;
            public Vector3 originOverride;
            public bool useOriginOverride;
        }

        public static void EvaluatePattern(BrotherUltPattern pattern, BrotherUltContext context) =>
            Console.WriteLine($"[Ult] {pattern.name} from {(context.owner ? context.owner.name : "nobody")} at " +
                $"{(context.useOriginOverride ? context.originOverride : context.owner.transform.position)} toward " +
                $"{context.target.name} at {context.target.transform.position}");
    }

    public class EffectData
    {
        public Vector3 origin;
    }

    public static class EffectManager
    {
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) =>
            Console.WriteLine($"[Effect] {effectPrefab.name} at {effectData.origin}");
    }

    public class BlastAttack
    {
        public GameObject inflictor, attacker;
        public float baseDamage, baseForce, procCoefficient, radius;
        public AttackerFiltering attackerFiltering;
        public bool crit;
        public FalloffModel falloffModel;
        public Vector3 bonusForce, position;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
        public TeamIndex teamIndex;

        public enum FalloffModel { None, Linear, SweetSpot }

        public void Fire() =>
            Console.WriteLine($"[Blast] {baseDamage} damage, radius {radius}, {falloffModel} falloff, at {position} for team {teamIndex}");
    }

    public class TeamManager
    {
        public static TeamManager instance = new TeamManager();

        /// <summary>
        /// Fixed levels in this stub: 10 for monsters and 1 for any other team. The game derives
        /// each team's level from its experience.
        /// </summary>
        public uint GetTeamLevel(TeamIndex teamIndex) => teamIndex == TeamIndex.Monster ? 10u : 1u;
    }

    public class DirectorCore
    {
        public static DirectorCore instance = new DirectorCore();

        public enum MonsterSpawnDistance { Standard, Close, Far }

        /// <summary>Spawns the card's master at the rule's position, and its body there.</summary>
        public GameObject TrySpawnObject(DirectorSpawnRequest directorSpawnRequest)
        {
            var position = directorSpawnRequest.placementRule.position;
            var masterObject = Object.Instantiate(directorSpawnRequest.spawnCard.prefab, position, Quaternion.identity);
            var master = masterObject.GetComponent<CharacterMaster>();
            master.teamIndex = directorSpawnRequest.teamIndexOverride ?? TeamIndex.Monster;
            master.SpawnBody(position, Quaternion.identity);
            directorSpawnRequest.onSpawnedServer?.Invoke(new SpawnCard.SpawnResult { spawnedInstance = masterObject, success = true });
            var rewards = master.GetBodyObject().GetComponent<DeathRewards>();
            Console.WriteLine($"[Director] {directorSpawnRequest.spawnCard.name} spawned on team {master.teamIndex} at {position}: " +
                $"{master.inventory}, rewards {rewards.spawnValue} / {rewards.expReward} exp / {rewards.goldReward} gold");
            return masterObject;
        }
    }

    public class DirectorSpawnRequest
    {
        public SpawnCard spawnCard;
        public DirectorPlacementRule placementRule;
        public Xoroshiro128Plus rng;
        public TeamIndex? teamIndexOverride;
        public Action<SpawnCard.SpawnResult> onSpawnedServer;

        public DirectorSpawnRequest(SpawnCard spawnCard, DirectorPlacementRule placementRule, Xoroshiro128Plus rng)
        {
            this.spawnCard = spawnCard;
            this.placementRule = placementRule;
            this.rng = rng;
        }
    }

    public class DirectorPlacementRule
    {
        public PlacementMode placementMode;
        public Vector3 position;

        public enum PlacementMode { Direct, Approximate, NearestNode, Random }
    }

    public class SpawnCard : ScriptableObject
    {
        public GameObject prefab;

        public struct SpawnResult
        {
            public GameObject spawnedInstance;
            public bool success;
        }
    }

    public class CharacterSpawnCard : SpawnCard { }

    public class DeathRewards : MonoBehaviour
    {
        public int spawnValue;
        public uint expReward, goldReward;
    }

    public class CombatDirector : MonoBehaviour
    {
        public bool Spawn(SpawnCard spawnCard, EliteDef eliteDef, Transform spawnTarget, DirectorCore.MonsterSpawnDistance spawnDistance,
            bool preventOverhead, float valueMultiplier, DirectorPlacementRule.PlacementMode placementMode, bool singleScaledBoss) =>
            On.RoR2.CombatDirector.Chain(SpawnOrig)(this, spawnCard, eliteDef, spawnTarget, spawnDistance, preventOverhead,
                valueMultiplier, placementMode, singleScaledBoss);

        /// <summary>
        /// Spawn distance, overhead prevention, value multiplier and single-boss flags are ignored
        /// in this stub, and the elite only sets the equipment. The game uses these arguments for
        /// placement and scaling.
        /// </summary>
        private static bool SpawnOrig(CombatDirector self, SpawnCard spawnCard, EliteDef eliteDef, Transform spawnTarget,
            DirectorCore.MonsterSpawnDistance spawnDistance, bool preventOverhead, float valueMultiplier,
            DirectorPlacementRule.PlacementMode placementMode, bool singleScaledBoss)
        {
            Console.WriteLine($"[Director] combat spawn of {spawnCard.name} as {(eliteDef ? eliteDef.name : "no")} elite");
            var request = new DirectorSpawnRequest(spawnCard,
                new DirectorPlacementRule { placementMode = placementMode, position = spawnTarget.position }, RoR2Application.rng)
            {
                onSpawnedServer = result => result.spawnedInstance.GetComponent<CharacterMaster>().inventory.SetEquipment(
                    new EquipmentState(eliteDef ? eliteDef.eliteEquipmentDef.equipmentIndex : EquipmentIndex.None, default, 1, false), 0)
            };
            return DirectorCore.instance.TrySpawnObject(request);
        }
    }

    public class TeleporterInteraction : MonoBehaviour
    {
        public static TeleporterInteraction instance;
        public bool locked;
        public ActivationState activationState;
        public ChargeIndicatorController teleporterChargeIndicatorController => GetComponent<ChargeIndicatorController>();
        public HoldoutZoneController holdoutZoneController => GetComponent<HoldoutZoneController>();

        public enum ActivationState { Idle, IdleToCharging, Charging, Charged, Finished }

        private void OnEnable() => instance = this;

        public void OnInteractionBegin(GameObject activator)
        {
            // Goes straight from Idle to Charging in this stub. The game passes through
            // IdleToCharging first.
            if (locked || activationState != ActivationState.Idle)
            {
                Console.WriteLine($"[Teleporter] {activator.name} cannot activate it ({(locked ? "locked" : activationState.ToString())})");
                return;
            }
            activationState = ActivationState.Charging;
            holdoutZoneController.enabled = true;
            Console.WriteLine($"[Teleporter] {activator.name} activated it: charging");
        }

        public void OnBossDirectorSpawnedMonsterServer(GameObject masterObject) =>
            On.RoR2.TeleporterInteraction.Chain(BossOrig)(this, masterObject);

        private static void BossOrig(TeleporterInteraction self, GameObject masterObject) =>
            Console.WriteLine($"[Teleporter] {masterObject.name} joined the boss group");
    }

    public class ChargeIndicatorController : MonoBehaviour
    {
        public Color spriteChargingColor = Color.white;
    }

    public class HoldoutZoneController : MonoBehaviour
    {
        public float baseChargeDuration = 60;
        public float charge;
        public Transform radiusIndicator;
        public HoldoutZoneControllerChargedUnityEvent onCharged = new HoldoutZoneControllerChargedUnityEvent();

        public class HoldoutZoneControllerChargedUnityEvent : UnityEvent<HoldoutZoneController> { }

        /// <summary>
        /// Charges by deltaTime / baseChargeDuration on every update, whether or not any player
        /// stands in the zone; the game charges only with players inside the radius. With 90 s, ten
        /// frames of 0.1 s add about 1.1%.
        /// </summary>
        private void FixedUpdate()
        {
            if (charge >= 1) return;
            charge = Math.Min(1, charge + Time.deltaTime / baseChargeDuration);
            if (charge >= 1) onCharged.Invoke(this);
        }
    }

    public class TeamFilter : MonoBehaviour
    {
        public TeamIndex defaultTeam;
    }

    public class OnDisableEvent : MonoBehaviour
    {
        public UnityEvent action = new UnityEvent();

        private void OnDisable() => action.Invoke();
    }

    public class CaptainSupplyDropController : MonoBehaviour { }

    public static class BodyCatalog
    {
        public static GameObject FindBodyPrefab(string bodyName) => GameAssets.Load<GameObject>(bodyName);
    }

    /// <summary>
    /// The game's assets by key, made on first load as blank placeholders that carry the components
    /// the plugin reads. Prefabs lie under the inactive prefab holder.
    /// </summary>
    internal static class GameAssets
    {
        private static readonly Dictionary<string, object> cache = new Dictionary<string, object>();

        internal static T Load<T>(string key) => (T)(cache.TryGetValue(key, out var asset) ? asset : cache[key] = Make(key));

        private static object Make(string key)
        {
            string name = Path.GetFileNameWithoutExtension(key);
            if (key.EndsWith(".png")) return new Texture2D { name = name };
            if (name.EndsWith("Pattern")) return new BrotherUltPattern { name = name };
            if (name.StartsWith("csc"))
            {
                var master = Prefab(name.Substring(3) + "Master", typeof(CharacterMaster), typeof(Inventory));
                master.GetComponent<CharacterMaster>().bodyPrefab = Load<GameObject>(name.Substring(3) + "Body");
                return new CharacterSpawnCard { name = name, prefab = master };
            }
            if (name.EndsWith("Body"))
                return Prefab(name, typeof(CharacterBody), typeof(InputBankTest), typeof(CharacterMotor), typeof(KinematicCharacterMotor), typeof(DeathRewards));
            switch (name)
            {
                case "PhaseOneMissileExplosion":
                    return Prefab(name, typeof(TeamFilter), typeof(ProjectileImpactExplosion), typeof(OnDisableEvent), typeof(ProjectileInstantiateDeployable));
                case "MassPillarTelegraph":
                    return Prefab(name, typeof(HoldoutZoneController));
                case "KeyDispenser":
                    var dispenser = Prefab(name, typeof(ParticleSystem));
                    var prongs = Prefab("Prongs");
                    prongs.transform.SetParent(dispenser.transform, false);
                    var material = new Material("matGoldshoresKeyProng");
                    for (int i = 0; i < 3; i++)
                    {
                        var prong = Prefab("Prong" + i, typeof(MeshRenderer));
                        prong.GetComponent<MeshRenderer>().material = material;
                        prong.transform.SetParent(prongs.transform, false);
                    }
                    return dispenser;
                case "ParentEggImpact":
                case "ImpactGoldGatTracer":
                    return Prefab(name);
            }
            throw new KeyNotFoundException(key);
        }

        private static GameObject Prefab(string name, params Type[] components)
        {
            var prefab = new GameObject(name);
            prefab.transform.SetParent(GameObject.prefabRoot.transform, false);
            foreach (var type in components) prefab.AddComponent(type);
            return prefab;
        }
    }
}

namespace RoR2.Navigation
{
    public struct NodeIndex
    {
        public static readonly NodeIndex invalid = new NodeIndex(-1);
        public int nodeIndex;

        public NodeIndex(int nodeIndex) => this.nodeIndex = nodeIndex;
    }

    public class NodeGraph : ScriptableObject
    {
        public Node[] nodes = new Node[0];

        public struct Node
        {
            public Vector3 position;
        }

        /// <summary>The node nearest the position within maxDistance; every node here serves every hull.</summary>
        public NodeIndex FindClosestNode(Vector3 position, HullClassification hullClassification, float maxDistance = float.PositiveInfinity)
        {
            var best = NodeIndex.invalid;
            float bestDistance = maxDistance * maxDistance;
            for (int i = 0; i < nodes.Length; i++)
            {
                var d = nodes[i].position - position;
                float distance = d.x * d.x + d.y * d.y + d.z * d.z;
                if (distance <= bestDistance)
                {
                    best = new NodeIndex(i);
                    bestDistance = distance;
                }
            }
            return best;
        }

        public bool GetNodePosition(NodeIndex nodeIndex, out Vector3 position)
        {
            bool valid = nodeIndex.nodeIndex >= 0 && nodeIndex.nodeIndex < nodes.Length;
            position = valid ? nodes[nodeIndex.nodeIndex].position : Vector3.zero;
            return valid;
        }
    }
}

namespace RoR2.Projectile
{
    public class ProjectileManager
    {
        public static ProjectileManager instance = new ProjectileManager();

        /// <summary>
        /// Instantiates the prefab without passing owner, damage, force or crit to the copy. The
        /// game hands these to the projectile's own components.
        /// </summary>
        public void FireProjectileWithoutDamageType(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner,
            float damage, float force, bool crit)
        {
            Console.WriteLine($"[Projectile] {prefab.name} fired at {position}, damage {damage}, crit {crit}");
            Object.Instantiate(prefab, position, rotation);
        }
    }

    /// <summary>Detonates once its lifetime has passed, and is destroyed.</summary>
    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public float lifetime = 5;
        private float age;

        /// <summary>
        /// Detonates only by age in this stub. The game's ProjectileImpactExplosion also detonates
        /// on impact.
        /// </summary>
        private void FixedUpdate()
        {
            age += Time.deltaTime;
            if (age < lifetime) return;
            Console.WriteLine($"[Projectile] {name} detonated at {transform.position}");
            Object.Destroy(gameObject);
        }
    }

    public class ProjectileInstantiateDeployable : MonoBehaviour { }
}

namespace RoR2.UI
{
    public class KarmaIcon : MonoBehaviour
    {
        public int karma;

        private void OnEnable() => KarmaManager.onKarmaChangedClient += OnKarmaChanged;
        private void OnDisable() => KarmaManager.onKarmaChangedClient -= OnKarmaChanged;

        private void OnKarmaChanged(KarmaManager karmaManager, int newKarma) =>
            On.RoR2.UI.KarmaIcon.Chain((self, manager, value) => self.karma = value)(this, karmaManager, newKarma);
    }

    public class HGTextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
        public float fontSize;
    }

    public class ObjectivePanelController : MonoBehaviour
    {
        public static event Action<CharacterMaster, List<ObjectiveSourceDescriptor>> collectObjectiveSources;

        public struct ObjectiveSourceDescriptor
        {
            public CharacterMaster master;
            public Type objectiveType;
            public Object source;
        }

        public abstract class ObjectiveTracker
        {
            public abstract string GenerateString();
            public abstract bool IsDirty();
        }

        /// <summary>The objective lines the panel shows to this master.</summary>
        public static List<string> CollectObjectives(CharacterMaster master)
        {
            var sources = new List<ObjectiveSourceDescriptor>();
            collectObjectiveSources?.Invoke(master, sources);
            return sources.Select(source => ((ObjectiveTracker)Activator.CreateInstance(source.objectiveType, true)).GenerateString()).ToList();
        }
    }
}
