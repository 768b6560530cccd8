/*
 * Hooks a pillar's holdout zone into the teleporter lock when the pillar is enabled. It sets the
 * zone's charge time, then finds or adds the locker component on the current teleporter and
 * registers the zone with it.
 */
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
using LanguageAPI = R2API.LanguageAPI;
using KinematicCharacterController;

namespace MithrixSlop
{
	public class PillarLockCommunicator : MonoBehaviour
	{
		private HoldoutZoneController holdoutZoneController;

		private void OnEnable()
		{
			holdoutZoneController = base.gameObject.GetComponent<HoldoutZoneController>();
			// Set before registering, each time the object is enabled.
			holdoutZoneController.baseChargeDuration = 30f;
			// Needs a live teleporter instance; the first pillar adds the locker and later ones
			// reuse it, so all pillars share one list.
			if (!TeleporterInteraction.instance.gameObject.TryGetComponent(out LockTeleporterUntilPillarCompletion teleporterLocker))
			{
				teleporterLocker = TeleporterInteraction.instance.gameObject.AddComponent<LockTeleporterUntilPillarCompletion>();
			}
			// AddComponent runs the locker's OnEnable at once on an active teleporter, so its
			// holdout reference and static instance are set before this call.
			teleporterLocker.AddHoldout(holdoutZoneController);
		}
	}
}
