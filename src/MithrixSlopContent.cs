/*
 * Prepares every asset the plugin uses. A global post-process volume prefab is built
 * synchronously, and one effect is registered. Addressables loads then run asynchronously, and
 * their callbacks clone and adjust prefabs or store spawn cards and ult patterns in the shared
 * fields. Because the loads finish later and in any order, those fields fill in over time, and
 * ultPatterns follows completion order.
 */
using MithrixSlop;
using On;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2BepInExPack.GameAssetPathsBetter;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Networking;
using Random = System.Random;

namespace MithrixSlop
{
    partial class MithrixSlop
    {
        
        private void LoadAssets()
        {
            // The overflow volume: a networked prefab holding a global volume with its own profile.
            ppp = ScriptableObject.CreateInstance<PostProcessProfile>();
            // InstantiateClone turns a fresh object into a named prefab copy. The volume is
            // global, so it applies regardless of camera position.
            ppEffect = PrefabAPI.InstantiateClone(new GameObject("ppEffect"), "ppEffect");
            PostProcessVolume volume = ppEffect.AddComponent<PostProcessVolume>();
            volume.isGlobal = true;
            volume.profile = ppp;
            // Loads the parent egg impact synchronously and registers it as an effect.
            ContentAddition.AddEffect(Addressables.LoadAssetAsync<GameObject>(RoR2_DLC1_ParentEgg.ParentEggImpact_prefab)
                .WaitForCompletion());
            // Builds the pillar projectile as a lunar-team clone of the missile explosion. Its
            // OnDisableEvent is swapped for a fresh one, its deployable spawner is removed, it
            // gains MassPillar and it explodes after 1 second. It is registered so FireMassPillar
            // can fire it.
            Addressables.LoadAssetAsync<GameObject>(RoR2_Base_BrotherHaunt.PhaseOneMissileExplosion_prefab)
                .Completed += (handle => 
                {
                    massProjectilePrefab = PrefabAPI.InstantiateClone(handle.Result, "MassProjectilePrefab");
                    massProjectilePrefab.GetComponent<TeamFilter>().defaultTeam = TeamIndex.Lunar;
                    Destroy(massProjectilePrefab.GetComponent<OnDisableEvent>());
                    Destroy(massProjectilePrefab.GetComponent<ProjectileInstantiateDeployable>());
                    massProjectilePrefab.AddComponent<OnDisableEvent>();
                    massProjectilePrefab.AddComponent<MassPillar>();
                    massProjectilePrefab.GetComponent<ProjectileImpactExplosion>().lifetime = 1f;
                    ContentAddition.AddProjectile(massProjectilePrefab);
                });
            Addressables.LoadAssetAsync<GameObject>(RoR2_Base_GoldGat.ImpactGoldGatTracer_prefab)
                .Completed += (handle => 
                {
                    impactEffectPrefab = handle.Result;
                });
            // Clones the pillar telegraph and adds a PillarLockCommunicator to it.
            Addressables.LoadAssetAsync<GameObject>(RoR2_Base_BrotherHaunt.MassPillarTelegraph_prefab).Completed +=
                (handle =>
                {
                    massPillarModified = PrefabAPI.InstantiateClone(handle.Result, "MassPillarLockTele");
                    massPillarModified.AddComponent<PillarLockCommunicator>();
                });
            // Recolors the key dispenser blue. Its particles get a cyan start color, and all
            // prongs share one material copied from the first prong's, with the ice ramp as remap
            // texture and a blue tint.
            Addressables.LoadAssetAsync<GameObject>(RoR2_Base_ShrineGoldshoresAccess.KeyDispenser_prefab).Completed += handle =>
            {
                purchaseLockBlue = PrefabAPI.InstantiateClone(handle.Result, "purchaseLockBlue");
                var particleSystem = purchaseLockBlue.GetComponent<ParticleSystem>();
                var main = particleSystem.main;
                 
                main.startColor = (Color)new Color32(3, 220, 245, 255);
                Material newRampMaterial =
                    null;
                Transform prongs = purchaseLockBlue.transform.Find("Prongs");
                for (int i = 0; i < prongs.childCount; i++)
                {
                    MeshRenderer meshRenderer = prongs.GetChild(i).gameObject.GetComponent<MeshRenderer>();
                    // The material is built only on the first prong, so every prong reuses the
                    // same instance.
                    if (!newRampMaterial)
                    {
                        newRampMaterial = Object.Instantiate(meshRenderer.material);
                        newRampMaterial.SetTexture(RemapTex,
                            Addressables.LoadAssetAsync<Texture2D>(
                                RoR2_Base_Common_ColorRamps.texRampIce_png).WaitForCompletion());
                        newRampMaterial.SetColor(TintColor, new Color32(0, 109, 148, 255));
                    }

                    meshRenderer.material = newRampMaterial;
                }
            };
            // Spawn cards and ult patterns go to the FinishedLoad callbacks, which store or append
            // each result.
            Addressables
                .LoadAssetAsync<CharacterSpawnCard>(RoR2_Base_BeetleGuardAlly.cscBeetleGuardAlly_asset)
                .Completed += FinishedLoadBeetleGuard;
            Addressables
                .LoadAssetAsync<CharacterSpawnCard>(RoR2_Base_ParentMinor.cscParentMinor_asset)
                .Completed += FinishedLoadParent;
            Addressables
                .LoadAssetAsync<BrotherUltPattern>(RoR2_Base_BrotherBoss.FissurePattern_asset)
                .Completed += FinishedLoadFissure;
            Addressables
                .LoadAssetAsync<BrotherUltPattern>(RoR2_Base_BrotherSharedUlt.PillarBounceV2Pattern_asset)
                .Completed += FinishedLoadPillarBounce;
            Addressables
                .LoadAssetAsync<BrotherUltPattern>(RoR2_Base_BrotherSharedUlt.ProtoBallPattern_asset)
                .Completed += FinishedLoadProtoBall;
            Addressables
                .LoadAssetAsync<BrotherUltPattern>(RoR2_Base_BrotherSharedUlt.LifestealPattern_asset)
                .Completed += FinishedLoadLifesteal;
            Addressables
                .LoadAssetAsync<BrotherUltPattern>(RoR2_Base_BrotherSharedUlt.BarrelPattern_asset)
                .Completed += FinishedLoadBarrel;
            Addressables
                .LoadAssetAsync<BrotherUltPattern>(RoR2_Base_BrotherSharedUlt.ShockwavePattern_asset)
                .Completed += FinishedLoadShockwave;
            Addressables
                .LoadAssetAsync<BrotherUltPattern>(RoR2_Base_BrotherSharedUlt.LaserPattern_asset)
                .Completed += FinishedLoadLaser;
        }
    }
}
