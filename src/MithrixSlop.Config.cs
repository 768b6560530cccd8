/*
 * Declares the plugin's three settings in the General section of the BepInEx config and hooks both
 * karma-multiplier entries to revalidation whenever either one changes. BindConfigs runs before
 * Hook in Awake, so these entries exist before any hook reads them.
 */
using System.Net.NetworkInformation;
using BepInEx.Configuration;
using BepInEx.Logging;
using EntityStates.Headstompers;
using HG;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using RoR2.Artifacts;
using RoR2.Skills;
using RoR2BepInExPack;
using RoR2BepInExPack.GameAssetPathsBetter;
using RoR2.Networking;
using RoR2.UI;
using Unity;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using CaptainSupplyDropController = RoR2.CaptainSupplyDropController;
using UnityEngine;

namespace MithrixSlop
{
    partial class MithrixSlop
    {

        private void BindConfigs()
        {
            // Accepts 0 to 50 and defaults to 2. GetEffectiveKarmaMultiplier uses this value only
            // when the AI-count option below is off.
            karmaMultiplier = Config.Bind<int>("General", "KarmaTotalMultiplier", 2,
                 new ConfigDescription("Visual only; doesnt change any mechanics. This was intended to change the total for when Karmaos goes over the burster player limit concept, but apparently there isnt enough bursters for AI yet, and we dont want to misrepresent things that dont exist yet. Though it can be fun to mess around with.", new AcceptableValueRange<int>(0, 50)));
            karmaMultiplier.SettingChanged += ValidateKarmaMultiplier;

            // Defaults to true exactly when aigenMods has at least one entry at bind time.
            // Changing it also reruns the check on the integer multiplier.
            karmaMultiplierUseAICount = Config.Bind("General", "UseCurrentAIChallengerCapacityAsMultiplier",
                ThunderstoreInterface.ThunderstoreInterface.aigenMods.Count > 0,
                "Visual only; doesnt change any mechanics. This was intended to change the total for when Karmaos goes over the burster player limit concept, but apparently there isnt enough bursters for AI yet, and we dont want to misrepresent things that dont exist yet. Though it can be fun to mess around with.");
            karmaMultiplierUseAICount.SettingChanged += ValidateKarmaMultiplier;

            useWithoutAI = Config.Bind("General", "UseWithoutAI", false,
                "Doesnt actually do anything (yet), everything is based off AICorpusMods");
        }

    }
}
