/*
 * Starts one shared game world in the static constructor and checks the plug-in's work on it
 * through the scene, the item database and the hammer's build table. The world is built like the
 * example host's: the game's prefabs first, then the plug-in, then activation. The only difference
 * is that blackmarble_tip is removed before the plug-in runs, so the skipping of absent pieces can
 * be tested. Every test reads the same objects, so the one test that changes a field puts it back
 * before returning. Small helpers look prefabs up by name, find hammer pieces by display name and
 * turn effects and costs into strings for comparison.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx;
using PieceManager;
using UnityEngine;
using WhiteCastle;
using Xunit;

/// <summary>
/// One game world for all tests, started as the example host starts it, but without the game's blackmarble_tip.
/// </summary>
public class PluginTests
{
	static PluginTests()
	{
		var game = Program.MakeGame();
		// The tip is removed before the plug-in loads, so the plug-in never sees it and should
		// make no white copy of it.
		game.GetComponent<ZNetScene>().m_prefabs.RemoveAll(prefab => prefab.name == "blackmarble_tip");
		// The plug-in loads while the game is still inactive, and activation comes after it, just
		// as in Program.Main.
		PluginLoader.Load(Path.Combine(AppContext.BaseDirectory, "WhiteCastle.dll"));
		game.SetActive(true);
	}

	private static GameObject Prefab(string name) => ZNetScene.instance.GetPrefab(name);

	/// <summary>
	/// Single throws unless exactly one hammer piece has this display name, so a duplicated or
	/// missing piece fails the test here.
	/// </summary>
	private static Piece HammerPiece(string name) => ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>()
		.m_itemData.m_shared.m_buildPieces.m_pieces.Select(prefab => prefab.GetComponent<Piece>()).Single(piece => piece.m_name == name);

	/// <summary>
	/// Reduces an effect list to the prefab names in their list order, so each assertion also
	/// checks the order.
	/// </summary>
	private static string[] Names(EffectList effects) => effects.m_effectPrefabs.Select(effect => effect.m_prefab.name).ToArray();

	private static string Station(Piece piece) => piece.m_craftingStation.gameObject.name;

	[Fact]
	public void StartRunsTheFourSetupsOnTheGamesPrefabs()
	{
		Assert.NotNull(Prefab("vfx_WhiteMarbleHit"));
		Assert.NotNull(ObjectDB.instance.GetItemPrefab("WhiteMarble_RS"));
		Assert.NotNull(Prefab("piece_white_marble_floor"));
		Assert.NotNull(Prefab("piece_white_marble_brazier").GetComponent<Fireplace>().m_fuelItem);
	}

	[Fact]
	public void BundlePiecesAreInTheHammerWithTheirCostStationAndEffects()
	{
		var hammer = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces;
		// The 25 is the host's 26 black piece names less the removed blackmarble_tip, each of
		// which should have a White Castle copy.
		Assert.Equal(87 + 2 + 25, hammer.Count(prefab => prefab.GetComponent<Piece>().m_category == "White Castle"));

		var arch = HammerPiece("Steep White Marble Arch");
		// Costs print through Program.Cost, so a piece needing 2 white marble and 1 gold reads "2
		// WhiteMarble_RS + 1 Gold".
		Assert.Equal(("piece_stonecutter", "2 WhiteMarble_RS + 1 Gold"), (Station(arch), Program.Cost(arch.m_resources)));
		Assert.Equal(Piece.UsageTagFlags.UsableFromBoth, arch.m_usageTags);
		Assert.Equal(new[] { "vfx_Place_stone_wall_2x1", "sfx_build_hammer_stone" }, Names(arch.m_placeEffect));
		Assert.Equal(new[] { "vfx_WhiteMarbleHit", "sfx_rock_hit" }, Names(arch.GetComponent<WearNTear>().m_hitEffect));

		var pole = HammerPiece("Horizontal Gold Pole");
		Assert.Equal(("blackforge", "2 Gold"), (Station(pole), Program.Cost(pole.m_resources)));
		Assert.Equal(WearNTear.MaterialType.Metal, pole.GetComponent<WearNTear>().m_materialType);

		var window = HammerPiece("Gold Window Base");
		Assert.Equal(("piece_stonecutter", "2 Gold"), (Station(window), Program.Cost(window.m_resources)));
		Assert.Equal(new[] { "sfx_metal_blocked" }, Names(window.GetComponent<WearNTear>().m_destroyedEffect));
	}

	[Fact]
	public void GoldenBell()
	{
		var bell = HammerPiece("Golden Bell");
		var wearNTear = bell.GetComponent<WearNTear>();
		Assert.Equal(("blackforge", "10 Gold"), (Station(bell), Program.Cost(bell.m_resources)));
		Assert.Equal(5000, wearNTear.m_health);
		Assert.NotNull(bell.GetComponent<Bell>());
		Assert.Equal(new[] { "vfx_HitSparks", "sfx_fader_bell" }, Names(wearNTear.m_hitEffect));
	}

	[Fact]
	public void GoldenBrazierTakesItsPartsFromTheGamesFirepits()
	{
		var brazier = HammerPiece("Golden Brazier");
		Assert.Equal(("blackforge", "5 Gold + 10 Coal"), (Station(brazier), Program.Cost(brazier.m_resources)));

		var source = Prefab("Morkhalla_firepit").transform;
		// The brazier's coals child is expected to have at least two children, and each must share
		// the firepit's model mesh, materials and collider mesh.
		foreach (var coal in Enumerable.Range(0, 2).Select(brazier.transform.Find("coals").GetChild))
		{
			Assert.Same(source.Find("New/model").GetComponent<MeshFilter>().sharedMesh, coal.GetComponent<MeshFilter>().sharedMesh);
			Assert.Same(source.Find("New/model").GetComponent<MeshRenderer>().sharedMaterials, coal.GetComponent<MeshRenderer>().sharedMaterials);
			Assert.Same(source.Find("New/collider").GetComponent<MeshCollider>().sharedMesh, coal.GetComponent<MeshCollider>().sharedMesh);
		}
		var sfx = brazier.transform.Find("_enabled_high/sfx_fire_loop");
		// Assert.Same needs the very same clip array and mixer group instances as the firepit's,
		// not equal copies.
		Assert.Same(source.Find("_enabled_high/sfx_fire_loop").GetComponent<ZSFX>().m_audioClips, sfx.GetComponent<ZSFX>().m_audioClips);
		Assert.Same(source.Find("_enabled_high/sfx_fire_loop").GetComponent<AudioSource>().outputAudioMixerGroup, sfx.GetComponent<AudioSource>().outputAudioMixerGroup);
		foreach (var path in new[] { "_enabled_high/Particles/flames", "_enabled_high/Particles/sparks", "_enabled_low/smok_small" })
		{
			Assert.Same(source.Find(path).GetComponent<Renderer>().sharedMaterials, brazier.transform.Find(path).GetComponent<Renderer>().sharedMaterials);
		}

		var fireplace = brazier.GetComponent<Fireplace>();
		var mistlands = source.GetComponent<Fireplace>();
		var firePit = Prefab("fire_pit").GetComponent<Fireplace>();
		// Tuples compare element by element, so the fuel item and the fuel effects must both match
		// the Morkhalla firepit's.
		Assert.Equal((mistlands.m_fuelItem, mistlands.m_fuelAddedEffects), (fireplace.m_fuelItem, fireplace.m_fuelAddedEffects));
		// The rest of the fireplace settings must match the plain fire_pit's, so the brazier draws
		// on two game prefabs.
		Assert.Equal((firePit.m_snowMelter, firePit.m_snowMelterInterval, firePit.m_fireworkItemList, firePit.m_firePrefab),
			(fireplace.m_snowMelter, fireplace.m_snowMelterInterval, fireplace.m_fireworkItemList, fireplace.m_firePrefab));
	}

	[Fact]
	public void BundleMaterialsGetThePieceShaderAndValues()
	{
		// PiecePrefabManager caches bundles by file name, so this returns the bundle the plug-in
		// already loaded, whose materials MaterialReplacer changed when ObjectDB woke.
		var bundle = PiecePrefabManager.RegisterAssetBundle("white_castle_bundle", "assets");
		foreach (var name in new[] { "Details", "Heaven_Castle_1_2", "Heaven_Castle_1_4", "Heaven_Castle_2_1", "Heaven_Castle_2_1_el",
			"Heaven_Castle_2_2", "Heaven_Castle_2_3", "Heaven_Castle_3_1", "Heaven_Castle_3_2" })
		{
			var material = bundle.LoadAsset<Material>(name);
			Assert.Equal("Custom/Piece", material.shader.name);
			// Every listed material must carry the piece shader with metallic 0.5, glossiness 0.8
			// and no emission.
			Assert.Equal((0.5f, 0.8f, Vector4.zero), (material.GetFloat("_Metallic"), material.GetFloat("_Glossiness"), material.GetVector("_EmissionColor")));
		}
	}

	[Fact]
	public void WhiteVfxAreWhiteCopiesAndTheGamesVfxStayBlack()
	{
		var texture = PiecePrefabManager.RegisterAssetBundle("white_castle_bundle", "assets").LoadAsset<Texture2D>("white_marble_d");
		foreach (var name in new[] { "vfx_WhiteMarbleDestroyed", "vfx_WhiteMarbleHit" })
		{
			// The renderer is looked for on the first child, which is where the host put the
			// particles renderer on the black effects.
			var material = Prefab(name).transform.GetChild(0).GetComponent<Renderer>().sharedMaterial;
			Assert.Equal(("white_marble_item", texture), (material.name, material.mainTexture));
		}
		// The game's own effect must keep the host's vfx_marble material, so the white effect has
		// to be a copy and not the original changed in place.
		Assert.Equal("vfx_marble", Prefab("vfx_MarbleHit").transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.name);
		// The Pillar's first destroyed effect must be the white copy itself, the same prefab that
		// the scene returns.
		Assert.Same(Prefab("vfx_WhiteMarbleDestroyed"), HammerPiece("Pillar").GetComponent<WearNTear>().m_destroyedEffect.m_effectPrefabs[0].m_prefab);
	}

	[Fact]
	public void WhiteMarbleItemAndItsRecipe()
	{
		var item = ObjectDB.instance.GetItemPrefab("WhiteMarble_RS");
		// The item's name is a token, so it is passed through localization before it is compared
		// with the English text.
		Assert.Equal("White Marble", Localization.instance.Localize(item.GetComponent<ItemDrop>().m_itemData.m_shared.m_name));
		Assert.Equal("white_marble_item", item.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
		var blackMarble = ObjectDB.instance.GetItemPrefab("BlackMarble");
		// BlackMarble must keep the host's token and blackmarble material after white marble is
		// made from it.
		Assert.Equal("$item_blackmarble", blackMarble.GetComponent<ItemDrop>().m_itemData.m_shared.m_name);
		Assert.Equal("blackmarble", blackMarble.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);

		var recipe = ObjectDB.instance.m_recipes.Single(recipe => recipe.m_item.gameObject == item);
		// The recipe is expected at the stonecutter, level 1, giving 10 white marble for 5
		// BlackMarble and 1 AncientCoin.
		Assert.Equal(("piece_stonecutter", 1, 10, "5 BlackMarble + 1 AncientCoin"),
			(recipe.m_craftingStation.gameObject.name, recipe.m_minStationLevel, recipe.m_amount, Program.Cost(recipe.m_resources)));
		Assert.Same(item.GetComponent<ItemDrop>(), HammerPiece("Pillar").m_resources[0].m_resItem);
	}

	[Fact]
	public void WhiteCopiesOfBlackPiecesAndAbsentOnesSkipped()
	{
		var floor = HammerPiece("White Marble Floor");
		var black = Prefab("blackmarble_floor");
		var wearNTear = floor.GetComponent<WearNTear>();
		Assert.Equal(("White Castle", "piece_stonecutter", WearNTear.MaterialType.HardToBreak), (floor.m_category, Station(floor), wearNTear.m_materialType));
		// Worked example: blackmarble_floor is at index 12 of the host's list, so it costs 2 + 12
		// % 5 = 4 BlackMarble and 1 Gold, and the white floor must cost their sum, "5
		// WhiteMarble_RS".
		Assert.Equal($"{black.GetComponent<Piece>().m_resources.Sum(r => r.m_amount)} WhiteMarble_RS", Program.Cost(floor.m_resources));
		Assert.Equal(new[] { "vfx_WhiteMarbleHit", "sfx_rock_hit" }, Names(wearNTear.m_hitEffect));
		// Passing true includes the inactive worn child, and the expected order of model, worn and
		// trim is the order in which the host made those children.
		Assert.Equal(new[] { "whitemarble", "whitemarble_worn", "gold_trim" },
			floor.gameObject.GetComponentsInChildren<MeshRenderer>(true).Select(renderer => renderer.sharedMaterial.name));
		Assert.Equal(new[] { "blackmarble", "blackmarble_worn", "gold_trim" },
			black.GetComponentsInChildren<MeshRenderer>(true).Select(renderer => renderer.sharedMaterial.name));

		// Because the tip was removed from the scene first, no white copy of it should exist.
		Assert.Null(Prefab("piece_white_marble_tip"));
	}

	[Fact]
	public void SecondCallsOfTheSetupsDoNothing()
	{
		var fireplace = Prefab("piece_white_marble_brazier").GetComponent<Fireplace>();
		var fuel = fireplace.m_fuelItem;
		// The fuel item is cleared so the test can detect whether a repeated setup writes it
		// again.
		fireplace.m_fuelItem = null;
		// The counts of prefab clones under PrefabManager.root and of scene prefabs are taken
		// before the repeated calls, so any extra copy would show up as a change.
		var (clones, prefabs) = (PrefabManager.root.childCount, ZNetScene.instance.m_prefabs.Count);

		Assets.SetupVfx();
		Assets.CreateWhiteMarble();
		Assets.SetupWhiteMarblePieces();
		Assets.LoadBrazierAssets();

		Assert.Equal((clones, prefabs), (PrefabManager.root.childCount, ZNetScene.instance.m_prefabs.Count));
		Assert.Null(fireplace.m_fuelItem);
		// The cleared field is put back because all the tests share this one world.
		fireplace.m_fuelItem = fuel;
	}
}
