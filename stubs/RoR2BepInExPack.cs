// Stand-in for the game's BepInEx pack: the asset path constants that the plugin names.
namespace RoR2BepInExPack.GameAssetPathsBetter
{
    public static class RoR2_DLC1_ParentEgg
    {
        public const string ParentEggImpact_prefab = "RoR2/DLC1/ParentEgg/ParentEggImpact.prefab";
    }

    public static class RoR2_Base_BrotherHaunt
    {
        public const string PhaseOneMissileExplosion_prefab = "RoR2/Base/BrotherHaunt/PhaseOneMissileExplosion.prefab";
        public const string MassPillarTelegraph_prefab = "RoR2/Base/BrotherHaunt/MassPillarTelegraph.prefab";
    }

    public static class RoR2_Base_GoldGat
    {
        public const string ImpactGoldGatTracer_prefab = "RoR2/Base/GoldGat/ImpactGoldGatTracer.prefab";
    }

    public static class RoR2_Base_ShrineGoldshoresAccess
    {
        public const string KeyDispenser_prefab = "RoR2/Base/ShrineGoldshoresAccess/KeyDispenser.prefab";
    }

    public static class RoR2_Base_Common_ColorRamps
    {
        public const string texRampIce_png = "RoR2/Base/Common/ColorRamps/texRampIce.png";
        public const string texRampLunarWispFire_png = "RoR2/Base/Common/ColorRamps/texRampLunarWispFire.png";
    }

    public static class RoR2_Base_BeetleGuardAlly
    {
        public const string cscBeetleGuardAlly_asset = "RoR2/Base/BeetleGuardAlly/cscBeetleGuardAlly.asset";
    }

    public static class RoR2_Base_ParentMinor
    {
        public const string cscParentMinor_asset = "RoR2/Base/ParentMinor/cscParentMinor.asset";
    }

    public static class RoR2_Base_BrotherBoss
    {
        public const string FissurePattern_asset = "RoR2/Base/BrotherBoss/FissurePattern.asset";
    }

    public static class RoR2_Base_BrotherSharedUlt
    {
        public const string PillarBounceV2Pattern_asset = "RoR2/Base/BrotherSharedUlt/PillarBounceV2Pattern.asset";
        public const string ProtoBallPattern_asset = "RoR2/Base/BrotherSharedUlt/ProtoBallPattern.asset";
        public const string LifestealPattern_asset = "RoR2/Base/BrotherSharedUlt/LifestealPattern.asset";
        public const string BarrelPattern_asset = "RoR2/Base/BrotherSharedUlt/BarrelPattern.asset";
        public const string ShockwavePattern_asset = "RoR2/Base/BrotherSharedUlt/ShockwavePattern.asset";
        public const string LaserPattern_asset = "RoR2/Base/BrotherSharedUlt/LaserPattern.asset";
    }
}
