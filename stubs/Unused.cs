// Stand-in for namespaces that the plugin's files import and use nothing from (Harmony, Risk of
// Options, and parts of the game, Unity and R2API): one empty type each, so that the using lines
// compile.
namespace HarmonyLib { internal class Unused { } }
namespace RiskOfOptions.Options { internal class Unused { } }
namespace HG { internal class Unused { } }
namespace EntityStates.Headstompers { internal class Unused { } }
namespace EntityStates.BrotherMonster { internal class Unused { } }
namespace Unity.Collections.LowLevel.Unsafe { internal class Unused { } }
namespace UnityEngine.SceneManagement { internal class Unused { } }
namespace RoR2.Artifacts { internal class Unused { } }
namespace RoR2.Skills { internal class Unused { } }
namespace RoR2.Networking { internal class Unused { } }
namespace RoR2.Orbs { internal class Unused { } }
namespace RoR2.CharacterSpeech { internal class Unused { } }
namespace RoR2.ExpansionManagement { internal class Unused { } }
namespace RoR2.ConVar { internal class Unused { } }
namespace RoR2.Streaming { internal class Unused { } }
namespace RoR2.Boss { internal class Unused { } }
namespace RoR2.Audio { internal class Unused { } }
namespace RoR2.EntitlementManagement { internal class Unused { } }
namespace R2API.Networking.Interfaces { internal class Unused { } }
namespace R2API.Utils { internal class Unused { } }
namespace RoR2BepInExPack.GameAssetPaths { internal class Unused { } }
