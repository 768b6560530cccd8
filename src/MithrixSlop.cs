/*
 * Applies the plugin's effects when karma rises above KarmaManager.maxKarma. It loads content,
 * binds settings and, unless UseWithoutAI is set, installs hooks. The gameplay hooks compare
 * Run.instance.lastCachedKarma with maxKarma and roll spawnRng with odds that grow with the
 * overflow. On a passed roll they fire mass pillars at players, turn spawns into lunar elites, add
 * buffed beetle guards or parents, or play a random Mithrix ult pattern. Ult patterns need an
 * owner, so a hidden brother body is created at stage start when it is missing. An IL patch swaps
 * SetKarmaServer's maxKarma read, and the karma icon shows the overflow as a separate "+N" label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HG;
using KinematicCharacterController;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using R2API;
using RoR2;
using RoR2BepInExPack;
using RoR2BepInExPack.GameAssetPathsBetter;
using static RoR2.BrotherUltUtils;
using ThunderstoreInterface;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using BepInDependency = BepInEx.BepInDependency;
using RoR2.Projectile;

namespace MithrixSlop
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public partial class MithrixSlop : BaseUnityPlugin
    {
        private const string PluginGUID = "zzz." + PluginAuthor + "." + PluginName;
        private const string PluginAuthor = "torbevel";
        private const string PluginName = "MithrixSlop";
        private const string PluginVersion = "1.0.0";

        /// <summary>
        /// These are static so that ValidateKarmaMultiplier, a static SettingChanged handler, can
        /// read and rewrite them.
        /// </summary>
        private static ConfigEntry<int> karmaMultiplier;
        private static ConfigEntry<bool> karmaMultiplierUseAICount;
        private static ConfigEntry<bool> useWithoutAI;

        /// <summary>
        /// These are filled in by LoadAssets' async callbacks. Each stays null until its load
        /// completes, so code that runs earlier sees null.
        /// </summary>
        public static GameObject massProjectilePrefab;
        public static GameObject massPillarModified;
        public static GameObject purchaseLockBlue;
        public static GameObject ppEffect;
        public static PostProcessProfile ppp;
        /// <summary>
        /// This off-map body owns the ult patterns fired from kills. SpawnMasterlessMithry creates
        /// it on the server.
        /// </summary>
        public static CharacterBody hiddenBrotherBody;
        public static BrotherUltPattern fissurePattern;
        /// <summary>
        /// SpawnCard picks between this card and parentSpawnCard with even odds. Each card is set
        /// by its load callback.
        /// </summary>
        private CharacterSpawnCard beetleGuardSpawnCard;

        private CharacterSpawnCard parentSpawnCard;

        public static GameObject impactEffectPrefab;
        /// <summary>
        /// Every loaded ult pattern is appended here in the order its load completes. The death
        /// hook picks one of them uniformly.
        /// </summary>
        private List<BrotherUltPattern> ultPatterns = new();

        

        /// <summary>
        /// Shader property IDs are cached once. RemapTex and TintColor are used when the key
        /// dispenser prongs are recolored.
        /// </summary>
        private static readonly int MainTex = Shader.PropertyToID("_MainTex");
        private static readonly int TintColor = Shader.PropertyToID("_TintColor");
        private static readonly int RemapTex = Shader.PropertyToID("_RemapTex");

        /// <summary>
        /// Subscribes all gameplay, UI and IL hooks. Awake calls this only when UseWithoutAI is
        /// false, so with that option on none of these hooks run.
        /// </summary>
        private void Hook()
        {

            On.RoR2.KarmaManager.GetEffectiveKarmaMultiplier += KarmaManagerOnGetEffectiveKarmaMultiplier;
            On.RoR2.UI.KarmaIcon.OnKarmaChanged += KarmaIconOnOnKarmaChanged;
            On.RoR2.TeleporterInteraction.OnBossDirectorSpawnedMonsterServer +=
                TeleporterInteractionOnOnBossDirectorSpawnedMonsterServer;
            KarmaManager.onKarmaChangedServer += KarmaManagerOnonKarmaChangedServer;
            GlobalEventManager.onCharacterDeathServer += GlobalEventManagerOnonCharacterDeathServer;
            IL.RoR2.KarmaManager.SetKarmaServer += KarmaManagerOnSetKarmaServer;

            On.RoR2.CombatDirector.Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool +=
                CombatDirectorOnSpawn;

            // Running at each stage start keeps the hidden brother body available for the death
            // hook's ult patterns.
            Stage.onStageStartGlobal += SpawnMasterlessMithry;
        }

        /// <summary>
        /// Runs only on the server and builds a networked brother body that sits 500000 units below
        /// its prefab position and cannot move, so it exists only to own ult patterns. Unity's null
        /// check also reports true once the stored body has been destroyed, so a new body is made
        /// at the next stage start after that.
        /// </summary>
        private void SpawnMasterlessMithry(Stage obj)
        {
            if (NetworkServer.active)
            {
                if (!hiddenBrotherBody)
                {
                    var newbody = Instantiate(BodyCatalog.FindBodyPrefab("BrotherBody"));
                    // Removing the kinematic motor and disabling CharacterMotor keeps the body
                    // from running movement simulation.
                    Destroy(newbody.GetComponent<KinematicCharacterMotor>());
                    newbody.transform.position = new Vector3(newbody.transform.position.x,
                        newbody.transform.position.y - 500000f, newbody.transform.position.z);
                    newbody.GetComponent<CharacterMotor>().enabled = false;
                    hiddenBrotherBody = newbody.GetComponent<CharacterBody>();
                    NetworkServer.Spawn(newbody);
                }
            }
        }

        /// <summary>
        /// Handles every server-side death while karma is above maxKarma, playing an ult pattern at
        /// the victim's feet aimed at the attacker. A victim holding the lunar affix equipment
        /// always triggers it. Any other victim triggers it with a chance of twice the overflow in
        /// percent, so karma 10 over maxKarma gives 20 percent.
        /// </summary>
        private void GlobalEventManagerOnonCharacterDeathServer(DamageReport damageReport)
        {
            if (Run.instance.lastCachedKarma > KarmaManager.maxKarma)
                if (damageReport.victimBody?.inventory?.currentEquipmentIndex == RoR2Content.Equipment.AffixLunar?.equipmentIndex ||
                    Run.instance.spawnRng.RangeFloat(0, 100) <= (Run.instance.lastCachedKarma - KarmaManager.maxKarma) * 2)
                {
                    // Random.Range with int arguments excludes the upper bound, so every index
                    // into ultPatterns can be drawn. The hidden body is used as the owner, so this
                    // depends on SpawnMasterlessMithry having run.
                    EvaluatePattern(ultPatterns[Random.Range(0, ultPatterns.Count)],
                        new BrotherUltContext()
                        {
                            owner = hiddenBrotherBody.gameObject,
                            target = damageReport.attacker,
                            originOverride = damageReport.victimBody.footPosition,
                            useOriginOverride = true
                        });
                }
        }


        /// <summary>
        /// Each server karma change while above maxKarma spawns a networked copy of the global
        /// post-process volume. It then rolls 20 plus 5 per overflow point (70 percent at 10 over,
        /// 100 from 16 over) to fire a mass pillar under every player that has a body.
        /// </summary>
        private void KarmaManagerOnonKarmaChangedServer(KarmaManager karmaManager, int newKarma)
        {
            if (Run.instance.lastCachedKarma > KarmaManager.maxKarma)
            {
                GameObject newppv = Instantiate(ppEffect);
                NetworkServer.Spawn(newppv);
                Log.Debug("spawned ppv");
                if (Run.instance.spawnRng.RangeFloat(0, 100) <= 20 + (Run.instance.lastCachedKarma - KarmaManager.maxKarma) * 5)
                    foreach (var playerCharacterMasterController in PlayerCharacterMasterController.instances)
                    {
                        if (playerCharacterMasterController.body)
                            FireMassPillar(playerCharacterMasterController.body);
                    }
            }
        }


        /// <summary>
        /// Runs the original handler first, then, while karma is above maxKarma, adds a body-start
        /// callback to the boss's master. When the body starts, a roll of 15 plus 5 per overflow
        /// point (65 percent at 10 over) picks a random point up to 100 units from the body center
        /// on each axis. The point is snapped to the nearest Golem-hull ground node, and a chimera
        /// spawns there.
        /// </summary>
        private void TeleporterInteractionOnOnBossDirectorSpawnedMonsterServer(
            On.RoR2.TeleporterInteraction.orig_OnBossDirectorSpawnedMonsterServer orig,
            TeleporterInteraction self, GameObject masterobject)
        {
            orig(self, masterobject);
            if (Run.instance.lastCachedKarma > KarmaManager.maxKarma)
                masterobject.GetComponent<CharacterMaster>().onBodyStart += body =>
                {
                    if (Run.instance.spawnRng.RangeFloat(0, 100) <= 15 + (Run.instance.lastCachedKarma - KarmaManager.maxKarma) * 5)
                    {
                        SceneInfo.instance.groundNodes.GetNodePosition(
                            SceneInfo.instance.groundNodes.FindClosestNode(
                                new Vector3(body.corePosition.x + Random.Range(-100, 100),
                                    body.corePosition.y + Random.Range(-100, 100),
                                    body.corePosition.z + Random.Range(-100, 100)), HullClassification.Golem,
                                float.PositiveInfinity), out var position);
                        // A zero vector is taken to mean that no usable node was found, so nothing
                        // spawns.
                        if (position != Vector3.zero)
                            SpawnChimera(position);
                    }
                };
        }

        /// <summary>
        /// Casts straight down from the player's aim origin, up to 1000 units, against world
        /// geometry. Only on a hit does it fire massProjectilePrefab at that point, using the
        /// body's damage and a crit roll based on its crit chance.
        /// </summary>
        private void FireMassPillar(CharacterBody body)
        {
            Ray ray = new Ray(body.inputBank.aimOrigin,
                Vector3.down);
            if (Util.CharacterRaycast(gameObject, ray, out var raycastHit, 1000f, LayerIndex.world.mask,
                    QueryTriggerInteraction.UseGlobal))
                ProjectileManager.instance.FireProjectileWithoutDamageType(
                    massProjectilePrefab, raycastHit.point, Quaternion.identity, null, body.damage,
                    0f, Util.CheckRoll(body.crit, body.master));
        }

        /// <summary>
        /// Wraps each CombatDirector spawn. On the server while above maxKarma, the elite type
        /// becomes lunar with a chance of twice the overflow in percent before the original spawn
        /// runs. After a successful spawn, a roll of three times the overflow (30 percent at 10
        /// over) adds a chimera at a ground node near a random point within 50 horizontal and 25
        /// vertical units of the spawn target. Every branch returns the original method's result.
        /// </summary>
        private bool CombatDirectorOnSpawn(
            On.RoR2.CombatDirector.orig_Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool orig,
            CombatDirector self, SpawnCard spawncard, EliteDef elitedef, Transform spawntarget,
            DirectorCore.MonsterSpawnDistance spawndistance, bool preventoverhead, float valuemultiplier,
            DirectorPlacementRule.PlacementMode placementmode, bool singlescaledboss)
        {
            if (Run.instance.lastCachedKarma > KarmaManager.maxKarma)
            {
                if (NetworkServer.active)
                {
                    if (Run.instance.spawnRng.RangeFloat(0, 100) <= (Run.instance.lastCachedKarma - KarmaManager.maxKarma) * 2)
                    {
                        elitedef = RoR2Content.Elites.Lunar;
                    }

                    bool spawned = orig(self, spawncard, elitedef, spawntarget, spawndistance, preventoverhead,
                        valuemultiplier,
                        placementmode, singlescaledboss);
                    if (spawned)
                    {
                        if (Run.instance.spawnRng.RangeFloat(0, 100) <= (Run.instance.lastCachedKarma - KarmaManager.maxKarma) * 3)
                        {
                            SceneInfo.instance.groundNodes.GetNodePosition(
                                SceneInfo.instance.groundNodes.FindClosestNode(
                                    new Vector3(spawntarget.position.x + Random.Range(-50, 50),
                                        spawntarget.position.y + Random.Range(-25, 25),
                                        spawntarget.position.z + Random.Range(-50, 50)), HullClassification.Golem,
                                    float.PositiveInfinity), out var position);
                            if (position != Vector3.zero)
                                SpawnChimera(position);
                        }

                        return true;
                    }

                    return false;
                }

                return orig(self, spawncard, elitedef, spawntarget, spawndistance, preventoverhead, valuemultiplier,
                    placementmode, singlescaledboss);
            }

            return orig(self, spawncard, elitedef, spawntarget, spawndistance, preventoverhead, valuemultiplier,
                placementmode, singlescaledboss);
        }

        /// <summary>
        /// The original handler only receives karma clamped to 0..maxKarma, so the stock icon never
        /// draws past the maximum. The overflow goes into a separate "Addition" text object under
        /// Holder, so karma maxKarma+4 displays "+4" in light blue.
        /// </summary>
        private void KarmaIconOnOnKarmaChanged(On.RoR2.UI.KarmaIcon.orig_OnKarmaChanged orig, RoR2.UI.KarmaIcon self,
            KarmaManager karmamanager, int karma)
        {
            orig(self, karmamanager, Math.Clamp(karma, 0, KarmaManager.maxKarma));


            if (karma > KarmaManager.maxKarma)
            {
                var addition = self.gameObject.transform.Find("Holder")?.Find("Addition")?.gameObject;
                if (!addition) //needed cause this sometimes complains if it doesnt exist
                {
                    // The text object is made on first use and found again by name on later
                    // changes.
                    addition = new GameObject("Addition", typeof(RoR2.UI.HGTextMeshProUGUI));
                    addition.transform.SetParent(self.gameObject.transform.Find("Holder"), false);
                }

                var rectTransform = addition.GetComponent<RectTransform>();
                rectTransform.localPosition = new Vector3(108, -19.5f);
                var text = addition.GetComponent<RoR2.UI.HGTextMeshProUGUI>();
                text.text = "+" + (karma - KarmaManager.maxKarma);
                text.fontSize = 10;
                text.color = new Color32(134, 185, 255, 255);
            }
        }

        /// <summary>
        /// Replaces the first load of KarmaManager.maxKarma in SetKarmaServer with the constant
        /// 99999, so that read yields 99999. If no such load is found, the method is left
        /// unchanged.
        /// </summary>
        private void KarmaManagerOnSetKarmaServer(ILContext il)
        {
            ILCursor c = new ILCursor(il);
            if (c.TryGotoNext(x => x.MatchLdsfld(typeof(KarmaManager), nameof(KarmaManager.maxKarma))))
            {
                c.Remove();
                c.Emit(OpCodes.Ldc_I4, 99999);
            }
        }

        /// <summary>
        /// Scales the game's multiplier only when karma is enabled. With the AI-count option on,
        /// the factor is aigenMods.Count + 1; otherwise it is the config value. For example, an
        /// original of 1 with two AI mods gives 3, and with the option off and a value of 5 it
        /// gives 5.
        /// </summary>
        private int KarmaManagerOnGetEffectiveKarmaMultiplier(
            On.RoR2.KarmaManager.orig_GetEffectiveKarmaMultiplier orig, KarmaManager self)
        {
            return orig(self) * (self.isKarmaEnabled
                ? karmaMultiplierUseAICount.Value
                    ? ThunderstoreInterface.ThunderstoreInterface.aigenMods.Count + 1
                    : karmaMultiplier.Value
                : 1);
        }

        /// <summary>
        /// Spawns a monster-team beetle guard or parent, with even odds, directly at the given
        /// position. It then plays an impact effect and fires a 40-unit blast on that spot.
        /// </summary>
        public void SpawnChimera(Vector3 position)
        {
            SpawnCard chosenEnemy = beetleGuardSpawnCard;
            if (Run.instance.spawnRng.RangeFloat(0, 100) < 50)
            {
                chosenEnemy = parentSpawnCard;
            }

            DirectorSpawnRequest directorSpawnRequest =
                new DirectorSpawnRequest(chosenEnemy,
                    new DirectorPlacementRule
                    {
                        placementMode = DirectorPlacementRule.PlacementMode.Direct,
                        position = position
                    },
                    RoR2Application.rng) { teamIndexOverride = TeamIndex.Monster };
            // Runs when the spawn completes. It grants BoostDamage, BoostHp and BoostAttackSpeed
            // stacks equal to the current karma, gives the lunar affix with a chance of twice the
            // overflow in percent, and overrides the death rewards.
            directorSpawnRequest.onSpawnedServer = result =>
            {
                if (!NetworkServer.active)
                    return;
                CharacterMaster summon = result.spawnedInstance?.GetComponent<CharacterMaster>();
                if (!summon)
                    return;
                summon.inventory.GiveItemPermanent(RoR2Content.Items.BoostDamage, Run.instance.lastCachedKarma);
                summon.inventory.GiveItemPermanent(RoR2Content.Items.BoostHp, Run.instance.lastCachedKarma);
                summon.inventory.GiveItemPermanent(RoR2Content.Items.BoostAttackSpeed, Run.instance.lastCachedKarma);
                if (Run.instance.spawnRng.RangeFloat(0, 100) <= (Run.instance.lastCachedKarma - KarmaManager.maxKarma) * 2)
                {
                    EquipmentState equipmentState = new EquipmentState(RoR2Content.Equipment.AffixLunar.equipmentIndex,
                        new Run.FixedTimeStamp(Run.instance.fixedTime), 1, false);
                    summon.inventory.SetEquipment(equipmentState, 0U);
                }

                var deathRewards = summon.GetBodyObject()?.GetComponent<DeathRewards>();
                if (!deathRewards)
                    return;
                // Rewards come from a base of 6: spawnValue is 6, experience is 6 times the
                // compensated difficulty coefficient and gold is 12 times it. Each value is at
                // least 1 and truncated, so a coefficient of 2.5 gives 15 experience and 30 gold.
                float baseValue = 6;
                deathRewards.spawnValue = (int)Mathf.Max(1f, baseValue);
                deathRewards.expReward =
                    (uint)Mathf.Max(1f, baseValue * Run.instance.compensatedDifficultyCoefficient);
                deathRewards.goldReward =
                    (uint)Mathf.Max(1f, baseValue * 2f * Run.instance.compensatedDifficultyCoefficient);
            };
            // The spawn result is not checked, so the effect and the blast happen even when no
            // monster appears.
            DirectorCore.instance.TrySpawnObject(directorSpawnRequest);
            EffectData effectData = new EffectData();
            effectData.origin = position;
            EffectManager.SpawnEffect(impactEffectPrefab, effectData, true);

            // Damage grows with monster team level, so level 10 gives 35 + 70 = 105. The blast has
            // linear falloff across its 40-unit radius and no attacker.
            uint impactDamage = 35 + 7 * TeamManager.instance.GetTeamLevel(TeamIndex.Monster);
            BlastAttack blastAttack = new BlastAttack()
            {
                inflictor = this.gameObject,
                baseDamage = impactDamage,
                baseForce = 400f,
                attackerFiltering = AttackerFiltering.Default,
                crit = false,
                falloffModel = BlastAttack.FalloffModel.Linear,
                attacker = null,
                bonusForce = Vector3.zero,
                damageColorIndex = DamageColorIndex.Default,
                position = position,
                procChainMask = default,
                procCoefficient = 1f,
                teamIndex = TeamIndex.Monster,
                radius = 40f
            };
            blastAttack.Fire();
            
            
        }


        /// <summary>
        /// Each load callback stores its async result. Nothing waits on these loads, so
        /// SpawnChimera or the death hook can run before they fill in.
        /// </summary>
        private void FinishedLoadBeetleGuard(AsyncOperationHandle<CharacterSpawnCard> handle)
        {
            this.beetleGuardSpawnCard = handle.Result;
        }

        private void FinishedLoadParent(AsyncOperationHandle<CharacterSpawnCard> handle)
        {
            this.parentSpawnCard = handle.Result;
        }

        /// <summary>
        /// The fissure pattern is kept on its own in fissurePattern and is also added to the random
        /// pool.
        /// </summary>
        private void FinishedLoadFissure(AsyncOperationHandle<BrotherUltPattern> handle)
        {
            ultPatterns.Add(handle.Result);
            fissurePattern = handle.Result;
        }

        private void FinishedLoadPillarBounce(AsyncOperationHandle<BrotherUltPattern> handle)
        {
            ultPatterns.Add(handle.Result);
        }

        private void FinishedLoadProtoBall(AsyncOperationHandle<BrotherUltPattern> handle)
        {
            ultPatterns.Add(handle.Result);
        }

        private void FinishedLoadLifesteal(AsyncOperationHandle<BrotherUltPattern> handle)
        {
            ultPatterns.Add(handle.Result);
        }

        private void FinishedLoadBarrel(AsyncOperationHandle<BrotherUltPattern> handle)
        {
            ultPatterns.Add(handle.Result);
        }

        private void FinishedLoadShockwave(AsyncOperationHandle<BrotherUltPattern> handle)
        {
            ultPatterns.Add(handle.Result);
        }

        private void FinishedLoadLaser(AsyncOperationHandle<BrotherUltPattern> handle)
        {
            ultPatterns.Add(handle.Result);
        }

        /// <summary>
        /// Settings must bind before Hook reads useWithoutAI. The multiplier is validated once here
        /// so values from the config file are checked before any change event.
        /// </summary>
        private void Awake()
        {
            Log.Init(Logger);
            BindConfigs();
            LoadAssets();
            Log.Fatal("yuck ,.,,.");
            if (!useWithoutAI.Value)
                Hook();

            ValidateKarmaMultiplier(null, null);
            // Sets the text shown for the karma increase notification tokens.
            LanguageAPI.Add("NOTIFICATION_KARMA_INCREASED", "The Moon is disgusted by your slop.");
            LanguageAPI.Add("NOTIFICATION_KARMA_INCREASED_MAXKARMA", "The Moon doesn't want to be tarnished by your slop.");
        }

        /// <summary>
        /// Runs at startup and on every change to either multiplier entry. A negative value becomes
        /// 1, and when aigenMods has entries a value of 0 or 1 becomes 2. Writing Value raises
        /// SettingChanged again, which reruns this check on the corrected value and then stops.
        /// </summary>
        internal static void ValidateKarmaMultiplier(object sender, EventArgs e)
        {
            if (karmaMultiplier.Value < 0)
                karmaMultiplier.Value = 1;
            if (ThunderstoreInterface.ThunderstoreInterface.aigenMods.Count > 0 && karmaMultiplier.Value <= 1)
                karmaMultiplier.Value = 2;
        }
    }
}
