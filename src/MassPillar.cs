/*
 * When its object is disabled, the server spawns an impact effect, fires a blast at the object's
 * position and spawns a networked pillar there. If any player has a body, it also fires a fissure
 * pattern from that point at one of those players, picked at random. Start wires this to the
 * OnDisableEvent on the same object, so that component must be present. The prefabs, the pattern
 * and the attacker body come from the statically imported MithrixSlop members.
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
using System.Linq;
using System;
using R2API;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using RoR2.EntitlementManagement;
using RoR2.ExpansionManagement;
using static MithrixSlop.MithrixSlop;
using KinematicCharacterController;
using HG;

namespace MithrixSlop
{
	public class MassPillar : MonoBehaviour
	{
		private void Start()
		{
			OnDisableEvent onDisable = GetComponent<OnDisableEvent>();
			onDisable.action.AddListener(SpawnPillar);
		}

		private void SpawnPillar()
		{
			// Clients return, so the blast, the spawn and the fissures happen once, on the server
			// only.
			if (!NetworkServer.active) return;
			EffectData impactEffectData = new EffectData
			{
				origin = transform.position
			};
			EffectManager.SpawnEffect(impactEffectPrefab, impactEffectData, true);
			uint teamLevel = TeamManager.instance.GetTeamLevel(TeamIndex.Monster);
			// Scales with the monster team level: level 1 gives 35 + 7 = 42, and level 10 gives
			// 105.
			uint impactDamage = 35 + (7 * teamLevel);

			BlastAttack impactBlastAttack = new BlastAttack
			{
				inflictor = gameObject,
				baseDamage = impactDamage,
				baseForce = 400f,
				attackerFiltering = AttackerFiltering.Default,
				crit = false,
				falloffModel = BlastAttack.FalloffModel.Linear
			};
			// This attacker and the fissure owner below are both null when hiddenBrotherBody is
			// null.
			impactBlastAttack.attacker = hiddenBrotherBody?.gameObject;
			impactBlastAttack.bonusForce = Vector3.zero;
			impactBlastAttack.damageColorIndex = DamageColorIndex.Default;
			impactBlastAttack.position = transform.position;
			impactBlastAttack.procChainMask = default(ProcChainMask);
			impactBlastAttack.procCoefficient = 1f;
			impactBlastAttack.teamIndex = TeamIndex.Monster;
			// With the linear falloff set above, damage drops toward the edge of this 40 unit
			// radius.
			impactBlastAttack.radius = 40f;
			impactBlastAttack.Fire();

			GameObject massPillar = Instantiate(massPillarModified, transform.position, Quaternion.identity);
			NetworkServer.Spawn(massPillar);

			// Only players whose master currently has a body can be targeted; with none, the
			// pillar has still spawned but no fissures fire.
			List<PlayerCharacterMasterController> playerMasterControllers = new List<PlayerCharacterMasterController>();
			foreach (PlayerCharacterMasterController playerMasterController in PlayerCharacterMasterController.instances)
			{
				if (playerMasterController.body) playerMasterControllers.Add(playerMasterController);
			}
			if (playerMasterControllers.Count == 0) return;
			// Integer Random.Range excludes its upper bound, so the index is always in range; the
			// origin override starts the pattern at this object instead of at the owner.
			BrotherUltUtils.EvaluatePattern(fissurePattern, new BrotherUltUtils.BrotherUltContext
			{
				owner = hiddenBrotherBody?.gameObject,
				target = playerMasterControllers[UnityEngine.Random.Range(0, playerMasterControllers.Count)].body.gameObject,
				originOverride = transform.position,
				useOriginOverride = true
			});
		}
	}
}
