// Stand-in for HookGen's generated On.* and IL.* hooks and for MonoMod.Cil. On.* events wrap the
// stand-in game's methods (the last hook added runs first; orig runs the rest). The IL hook runs
// its manipulators on the Mono.Cecil instruction list that the stand-in game reads SetKarmaServer's
// cap from.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;
using MonoMod.Cil;
using UnityEngine;

namespace On
{
    internal static class HookChain
    {
        internal static TOrig Wrap<THook, TOrig>(List<THook> hooks, TOrig orig, Func<THook, TOrig, TOrig> bind) =>
            hooks.Aggregate(orig, (inner, hook) => bind(hook, inner));
    }
}

namespace On.RoR2
{
    public static class KarmaManager
    {
        public delegate int orig_GetEffectiveKarmaMultiplier(global::RoR2.KarmaManager self);
        public delegate int hook_GetEffectiveKarmaMultiplier(orig_GetEffectiveKarmaMultiplier orig, global::RoR2.KarmaManager self);
        private static readonly List<hook_GetEffectiveKarmaMultiplier> hooks = new List<hook_GetEffectiveKarmaMultiplier>();

        public static event hook_GetEffectiveKarmaMultiplier GetEffectiveKarmaMultiplier
        {
            add => hooks.Add(value);
            remove => hooks.Remove(value);
        }

        internal static orig_GetEffectiveKarmaMultiplier Chain(orig_GetEffectiveKarmaMultiplier orig) =>
            HookChain.Wrap(hooks, orig, (hook, inner) => self => hook(inner, self));
    }

    public static class TeleporterInteraction
    {
        public delegate void orig_OnBossDirectorSpawnedMonsterServer(global::RoR2.TeleporterInteraction self, GameObject masterObject);
        public delegate void hook_OnBossDirectorSpawnedMonsterServer(orig_OnBossDirectorSpawnedMonsterServer orig, global::RoR2.TeleporterInteraction self, GameObject masterObject);
        private static readonly List<hook_OnBossDirectorSpawnedMonsterServer> hooks = new List<hook_OnBossDirectorSpawnedMonsterServer>();

        public static event hook_OnBossDirectorSpawnedMonsterServer OnBossDirectorSpawnedMonsterServer
        {
            add => hooks.Add(value);
            remove => hooks.Remove(value);
        }

        internal static orig_OnBossDirectorSpawnedMonsterServer Chain(orig_OnBossDirectorSpawnedMonsterServer orig) =>
            HookChain.Wrap(hooks, orig, (hook, inner) => (self, masterObject) => hook(inner, self, masterObject));
    }

    public static class CombatDirector
    {
        public delegate bool orig_Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool(
            global::RoR2.CombatDirector self, global::RoR2.SpawnCard spawnCard, global::RoR2.EliteDef eliteDef, Transform spawnTarget,
            global::RoR2.DirectorCore.MonsterSpawnDistance spawnDistance, bool preventOverhead, float valueMultiplier,
            global::RoR2.DirectorPlacementRule.PlacementMode placementMode, bool singleScaledBoss);

        public delegate bool hook_Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool(
            orig_Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool orig,
            global::RoR2.CombatDirector self, global::RoR2.SpawnCard spawnCard, global::RoR2.EliteDef eliteDef, Transform spawnTarget,
            global::RoR2.DirectorCore.MonsterSpawnDistance spawnDistance, bool preventOverhead, float valueMultiplier,
            global::RoR2.DirectorPlacementRule.PlacementMode placementMode, bool singleScaledBoss);

        private static readonly List<hook_Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool> hooks =
            new List<hook_Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool>();

        public static event hook_Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool
            Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool
        {
            add => hooks.Add(value);
            remove => hooks.Remove(value);
        }

        internal static orig_Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool Chain(
            orig_Spawn_SpawnCard_EliteDef_Transform_MonsterSpawnDistance_bool_float_PlacementMode_bool orig) =>
            HookChain.Wrap(hooks, orig, (hook, inner) => (self, card, elite, target, distance, overhead, value, mode, boss) =>
                hook(inner, self, card, elite, target, distance, overhead, value, mode, boss));
    }
}

namespace On.RoR2.UI
{
    public static class KarmaIcon
    {
        public delegate void orig_OnKarmaChanged(global::RoR2.UI.KarmaIcon self, global::RoR2.KarmaManager karmaManager, int karma);
        public delegate void hook_OnKarmaChanged(orig_OnKarmaChanged orig, global::RoR2.UI.KarmaIcon self, global::RoR2.KarmaManager karmaManager, int karma);
        private static readonly List<hook_OnKarmaChanged> hooks = new List<hook_OnKarmaChanged>();

        public static event hook_OnKarmaChanged OnKarmaChanged
        {
            add => hooks.Add(value);
            remove => hooks.Remove(value);
        }

        internal static orig_OnKarmaChanged Chain(orig_OnKarmaChanged orig) =>
            HookChain.Wrap(hooks, orig, (hook, inner) => (self, karmaManager, karma) => hook(inner, self, karmaManager, karma));
    }
}

namespace IL.RoR2
{
    public static class KarmaManager
    {
        private static readonly List<ILContext.Manipulator> manipulators = new List<ILContext.Manipulator>();

        /// <summary>Each change rebuilds the method's body from the original and runs every manipulator on it.</summary>
        public static event ILContext.Manipulator SetKarmaServer
        {
            add
            {
                manipulators.Add(value);
                Apply();
            }
            remove
            {
                manipulators.Remove(value);
                Apply();
            }
        }

        private static void Apply()
        {
            var body = global::RoR2.KarmaManager.SetKarmaServerBody();
            foreach (var manipulator in manipulators) manipulator(new ILContext(body));
            global::RoR2.KarmaManager.setKarmaServerIL = body;
        }
    }
}

namespace MonoMod.Cil
{
    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        /// <summary>
        /// Holds a bare instruction list in this stub. MonoMod's ILContext wraps a whole method
        /// definition and exposes that method's body as Instrs.
        /// </summary>
        internal ILContext(Collection<Instruction> instrs) => Instrs = instrs;

        public Collection<Instruction> Instrs { get; }
    }

    public class ILCursor
    {
        private readonly ILContext context;

        public ILCursor(ILContext context) => this.context = context;

        /// <summary>The position before the next instruction.</summary>
        public int Index { get; set; }

        /// <summary>
        /// Takes no MoveType in this stub and always leaves the cursor before the first matched
        /// instruction, as MonoMod's MoveType.Before does. MonoMod can also stop after the match.
        /// </summary>
        public bool TryGotoNext(params Func<Instruction, bool>[] predicates)
        {
            var instrs = context.Instrs;
            for (int i = Index; i + predicates.Length <= instrs.Count; i++)
                if (predicates.Select((predicate, j) => predicate(instrs[i + j])).All(match => match))
                {
                    Index = i;
                    return true;
                }
            return false;
        }

        public ILCursor Remove()
        {
            context.Instrs.RemoveAt(Index);
            return this;
        }

        /// <summary>
        /// Only an opcode with an int operand can be emitted in this stub. MonoMod's ILCursor has
        /// Emit overloads for other operand types.
        /// </summary>
        public ILCursor Emit(OpCode opcode, int operand)
        {
            context.Instrs.Insert(Index++, Instruction.Create(opcode, operand));
            return this;
        }
    }

    public static class ILPatternMatchingExt
    {
        public static bool MatchLdsfld(this Instruction instr, Type type, string name) =>
            instr.OpCode == OpCodes.Ldsfld && instr.Operand is FieldReference field && field.Name == name &&
            field.DeclaringType.FullName == type.FullName;
    }
}
