using BepInEx;
using HarmonyLib;

namespace WhiteCastle;

[BepInPlugin("WhiteCastle", "White Castle", "1.0.0")]
public class Plugin : BaseUnityPlugin
{
	private void Awake()
	{
		Assets.Setup();
		new Harmony("WhiteCastle").PatchAll(typeof(Plugin).Assembly);
	}

	/// <summary>
	/// Once the scene has the game's prefabs, and before the item database wakes and registers the item and pieces.
	/// SetupVfx makes the white material that CreateWhiteMarble uses; Setup, in Awake, made the brazier that
	/// LoadBrazierAssets fills. The effect lists are resolved last, when the white vfx exist.
	/// </summary>
	[HarmonyPatch(typeof(ZNetScene), "Awake")]
	private static class ZNetSceneAwake
	{
		private static void Postfix()
		{
			Assets.SetupVfx();
			Assets.CreateWhiteMarble();
			Assets.SetupWhiteMarblePieces();
			Assets.LoadBrazierAssets();
			EffectListRef.ResolveAll();
		}
	}
}
