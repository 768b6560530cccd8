/*
 * Keeps the teleporter locked while any registered pillar holdout zone is still uncharged, and
 * freezes its charge if it was charging when the lock went on. Pillars come in through AddHoldout
 * and leave through their onCharged event, and each change runs OnPillarsChanged. On the server,
 * that method switches the lock, the spawned lock object, the objective panel entry and the
 * recoloured charging visuals on or off. Update holds the frozen charge each frame, and the nested
 * tracker reads the shared static instance to pick its text.
 */
using System.Collections.Generic;
using HarmonyLib;
using Unity;
using UnityEngine;
using R2API.Networking;
using R2API.Networking.Interfaces;
using UnityEngine.Networking;
using RoR2.Networking;
using RoR2;
using RoR2.UI;
using UnityEngine.Events;
using Unity.Collections;
using System.Runtime.CompilerServices;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine.SceneManagement;
using R2API.Utils;
using RoR2BepInExPack.GameAssetPaths;
using RoR2BepInExPack.GameAssetPathsBetter;
using R2API.Networking.Interfaces;
using EntityStates;
using RoR2.Projectile;
using RoR2.Orbs;
using RoR2.CharacterSpeech;
using RoR2.ExpansionManagement;
using RoR2.ConVar;
using RoR2.Navigation;
using RoR2.Streaming;
using RoR2.Boss;
using RoR2.Audio;
using RoR2.Artifacts;
using EntityStates.BrotherMonster;
using R2API;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using RoR2.EntitlementManagement;
using RoR2.ExpansionManagement;
using static MithrixSlop.MithrixSlop;

namespace MithrixSlop
{
    public class LockTeleporterUntilPillarCompletion : MonoBehaviour
    {
        /// <summary>
        /// Objective panel entry created from each descriptor in OnCollectObjectiveSources; its
        /// text reads the pillar count of the static instance, not of its own source.
        /// </summary>
        private class PrimalBirthrightObjectiveTracker : ObjectivePanelController.ObjectiveTracker
        {
            public override string GenerateString()
            {
                if (instance.pillars.Count == 0)
                {
                    return "Completed the <style=cIsLunar>Pillar(s)</style>!";
                }
                return "Complete the <style=cIsLunar>Pillar(s)</style>!";
            }

            /// <summary>
            /// Returning true makes the panel rebuild the text on every check, so the wording
            /// follows the pillar count without any change tracking here.
            /// </summary>
            public override bool IsDirty()
            {
                return true;
            }
        }

        private List<HoldoutZoneController> pillars = new List<HoldoutZoneController>();
        /// <summary>
        /// Set in OnEnable, so the most recently enabled locker wins; the tracker and the objective
        /// descriptor both read it.
        /// </summary>
        public static LockTeleporterUntilPillarCompletion instance;
        private GameObject lockObject;
        /// <summary>
        /// Charge to hold the teleporter at; -1 means not frozen, and any value of 0 or more makes
        /// Update write it back every frame.
        /// </summary>
        private float stuckChargePercent = -1;
        private static readonly int RemapTex = Shader.PropertyToID("_RemapTex");
        private HoldoutZoneController teleHoldout;
        private Material prevTeleMat;
        private GameObject loopHolder;
        private Color prevChargeColor;
        private static Material teleMat;

        private void OnEnable()
        {
            instance = this;
            teleHoldout = base.gameObject.GetComponent<HoldoutZoneController>();
        }

        /// <summary>
        /// Clients return at once, so lock state, lock object and objective subscription change
        /// only on the server. An empty list unlocks; otherwise the lock is applied only while no
        /// charge is frozen, so a later pillar during a frozen charge changes only the list.
        /// </summary>
        private void OnPillarsChanged()
        {
            if (!NetworkServer.active) return;
            if (pillars.Count == 0)
            {
                TeleporterInteraction.instance.locked = false;
                if (lockObject)
                {
                    NetworkServer.Destroy(lockObject);
                }
                ObjectivePanelController.collectObjectiveSources -= OnCollectObjectiveSources;
                // Visuals are restored only while charging, matching the branch below, which
                // changed them only while charging.
                if (TeleporterInteraction.instance.activationState == TeleporterInteraction.ActivationState.Charging)
                {
                    MeshRenderer radiusRen = teleHoldout.radiusIndicator.gameObject.GetComponent<MeshRenderer>();
                    radiusRen.material = prevTeleMat;
                    TeleporterInteraction.instance.teleporterChargeIndicatorController.spriteChargingColor = prevChargeColor;
                    stuckChargePercent = -1;
                    if (loopHolder) loopHolder.SetActive(true);
                }
            }
            else if (stuckChargePercent < 0)
            {
                // Reached on the first pillar, or on later pillars while the teleporter is idle,
                // since an idle lock leaves stuckChargePercent at -1.
                TeleporterInteraction.instance.locked = true;
                if (!lockObject)
                {
                    // A single lock instance, parented to the teleporter and spawned to clients;
                    // the lockObject check stops repeat pillars from making more.
                    lockObject = Instantiate(purchaseLockBlue, TeleporterInteraction.instance.gameObject.transform);
                    NetworkServer.Spawn(lockObject);
                }
                // This branch runs again for every pillar while idle; the source is subscribed once.
                ObjectivePanelController.collectObjectiveSources -= OnCollectObjectiveSources;
                ObjectivePanelController.collectObjectiveSources += OnCollectObjectiveSources;
                // A charging teleporter gets the recoloured radius material, a frozen charge, a
                // new sprite colour and a hidden loop effect; an idle one is only locked.
                if (TeleporterInteraction.instance.activationState == TeleporterInteraction.ActivationState.Charging)
                {
                    MeshRenderer radiusRen = teleHoldout.radiusIndicator.gameObject.GetComponent<MeshRenderer>();
                    // The recoloured material is static and is built once from the first renderer
                    // seen. Each lock saves this renderer's own material, so unlocking restores it.
                    prevTeleMat = radiusRen.material;
                    if (!teleMat)
                    {
                        teleMat = Instantiate(prevTeleMat);
                        teleMat.SetTexture(RemapTex, Addressables.LoadAssetAsync<Texture2D>(RoR2_Base_Common_ColorRamps.texRampLunarWispFire_png).WaitForCompletion());
                    }
                    radiusRen.material = teleMat;
                    // Freezes the charge value as it stands now, 0 included.
                    stuckChargePercent = teleHoldout.charge;
                    prevChargeColor = TeleporterInteraction.instance.teleporterChargeIndicatorController.spriteChargingColor;
                    TeleporterInteraction.instance.teleporterChargeIndicatorController.spriteChargingColor = new Color32(172, 244, 252, 255);
                    // If the path is missing, the null-conditional leaves loopHolder null instead
                    // of throwing, and both SetActive calls are then skipped.
                    loopHolder = TeleporterInteraction.instance.gameObject.transform.Find("TeleporterBaseMesh/BuiltInEffects/ChargingEffect/BetweenProngs/Loop")?.gameObject;
                    if (loopHolder) loopHolder.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Runs on every peer, but stuckChargePercent is set only on the server, so clients keep -1
        /// and never write the charge.
        /// </summary>
        public void Update()
        {
            if (stuckChargePercent >= 0)
            {
                teleHoldout.charge = stuckChargePercent;
            }
        }

        public void OnDestroy()
        {
            ObjectivePanelController.collectObjectiveSources -= OnCollectObjectiveSources;
        }

        /// <summary>
        /// Entry point used by PillarLockCommunicator; the onCharged listener is what later shrinks
        /// the list.
        /// </summary>
        public void AddHoldout(HoldoutZoneController holdout)
        {
            holdout.onCharged.AddListener(OnCharged);
            pillars.Add(holdout);
            OnPillarsChanged();
        }

        /// <summary>
        /// List.Remove drops one occurrence and does nothing for a zone not in the list; the lock
        /// state is then re-evaluated.
        /// </summary>
        private void OnCharged(HoldoutZoneController holdout)
        {
            pillars.Remove(holdout);
            OnPillarsChanged();
        }

        /// <summary>
        /// Adds one descriptor per master asking for objectives, with the static instance as
        /// source; subscribed only while pillars remain.
        /// </summary>
        private static void OnCollectObjectiveSources(CharacterMaster master, List<ObjectivePanelController.ObjectiveSourceDescriptor> objectiveSourcesList)
        {
            var objectiveSourceDescriptor = new ObjectivePanelController.ObjectiveSourceDescriptor
            {
                master = master,
                objectiveType = typeof(PrimalBirthrightObjectiveTracker),
                source = instance
            };
            objectiveSourcesList.Add(objectiveSourceDescriptor);
        }
    }
}
