// Stand-in for R2API, the game's modding API: prefab copies, content registration and language
// tokens.
using System;
using UnityEngine;

namespace R2API
{
    public static class PrefabAPI
    {
        /// <summary>An inactive copy under the given name; the original stays as it is.</summary>
        public static GameObject InstantiateClone(this GameObject g, string nameToSet, bool registerNetwork = true) =>
            g.CopyTree(GameObject.prefabRoot.transform, nameToSet);
    }

    public static class ContentAddition
    {
        public static bool AddEffect(GameObject effect)
        {
            Console.WriteLine($"[R2API] effect {effect.name} registered");
            return true;
        }

        public static bool AddProjectile(GameObject projectile)
        {
            Console.WriteLine($"[R2API] projectile {projectile.name} registered");
            return true;
        }
    }

    public static class LanguageAPI
    {
        public static void Add(string key, string value) => RoR2.Language.strings[key] = value;
    }
}
