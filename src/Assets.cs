/*
 * Registers the White Castle build pieces, a white marble crafting item, white marble hit and
 * destroy effects, and white copies of the black marble pieces. Setup builds the bundle pieces
 * from the name tables, one table per family, each family with its own cost, station and effects,
 * then adjusts the bundle materials. The other public methods each run once behind a bool flag and
 * copy from prefabs that PrefabManager must already find. SetupVfx creates the white_marble_item
 * material that CreateWhiteMarble puts on the item, so SetupVfx must run first; LoadBrazierAssets
 * needs the brazier that Setup creates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PieceManager;

namespace WhiteCastle;

/// <summary>
/// Holds the name tables and the static state that the setup methods share; it has no instance
/// members.
/// </summary>
public static class Assets
{
	/// <summary>
	/// Maps arch prefab names in the bundle to English display names. SetupArches makes each of the
	/// 7 entries a piece costing 2 WhiteMarble_RS and 1 Gold. With the indexer form of the
	/// initializer, a repeated key replaces the earlier entry instead of throwing.
	/// </summary>
	private static Dictionary<string, string> arches = new()
	{
		["piece_white_marble_arch_1"] = "Steep White Marble Arch",
		["piece_white_marble_arch_2"] = "Wide White Marble Arch",
		["piece_white_marble_arch_3"] = "White Marble Arch Section",
		["piece_white_marble_base"] = "White Marble Arch Base",
		["piece_white_marble_arch_1_inverted"] = "Steep White Marble Arch Inverted",
		["piece_white_marble_arch_2_inverted"] = "Wide White Marble Arch Inverted",
		["piece_white_marble_base_inverted"] = "White Marble Arch Base Inverted"
	};




	/// <summary>
	/// SetupBeams builds these 4 beams at 4 WhiteMarble_RS each, with no Gold.
	/// </summary>
	private static Dictionary<string, string> beams = new()
	{
		["piece_white_marble_beam_1"] = "Stepped White Marble Beam",
		["piece_white_marble_beam_2"] = "Thick White Marble Beam",
		["piece_white_marble_beam_3"] = "Flat White Marble Beam",
		["piece_white_marble_beam_4"] = "Triangle White Marble Beam"
	};






	/// <summary>
	/// SetupPoles builds these 2 poles at the BlackForge for 2 Gold each. They get the metal
	/// material type and metal effects.
	/// </summary>
	private static Dictionary<string, string> poles = new()
	{
		["piece_white_marble_detail_1"] = "Horizontal Gold Pole",
		["piece_white_marble_detail_2"] = "Vertical Gold Pole"
	};






	/// <summary>
	/// Plain columns, 13 entries at 5 WhiteMarble_RS each. Their gold-trimmed siblings of the same
	/// numbering sit in goldColumns, so moving a key between the two tables only changes whether 1
	/// Gold is added. Display names may repeat, as with the two Column Slab Section entries; only
	/// keys must be unique.
	/// </summary>
	private static Dictionary<string, string> columns = new()
	{
		["piece_white_marble_column_1_2"] = "Small Column Section",
		["piece_white_marble_column_3_1"] = "Column Flower",
		["piece_white_marble_column_3_2"] = "Column Flower Stacked",
		["piece_white_marble_column_3_3"] = "Column Flower Short",
		["piece_white_marble_column_4_1"] = "Column Oval Base",
		["piece_white_marble_column_4_2"] = "Column Step",
		["piece_white_marble_column_4_3"] = "Column Cylinder Section",
		["piece_white_marble_column_5_2"] = "Column Small Cube",
		["piece_white_marble_column_7_1"] = "Column Slab Section",
		["piece_white_marble_column_7_2"] = "Column Slab Section",
		["piece_white_marble_column_7_3"] = "Column Slab Top",
		["piece_white_marble_column_7_4"] = "Column Slab Base",
		["piece_white_marble_column_8_2"] = "Medium Column Cylinder Section"
	};


	/// <summary>
	/// 15 entries, each costing 5 WhiteMarble_RS plus 1 Gold, built by the second loop of
	/// SetupColumns.
	/// </summary>
	private static Dictionary<string, string> goldColumns = new()
	{
		["piece_white_marble_column_1_1"] = "Small Gold Column Cap",
		["piece_white_marble_column_1_3"] = "Small Gold Column Section",
		["piece_white_marble_column_1_4"] = "Small Gold Column Top",
		["piece_white_marble_column_2_1"] = "Column Base",
		["piece_white_marble_column_2_2"] = "Column Braided Section",
		["piece_white_marble_column_2_3"] = "Column Star",
		["piece_white_marble_column_4_4"] = "Column Cylinder Cap",
		["piece_white_marble_column_4_5"] = "Column Cylinder Base",
		["piece_white_marble_column_5_1"] = "Column Stripped Section",
		["piece_white_marble_column_6_1"] = "Column Line Section",
		["piece_white_marble_column_6_2"] = "Column Line Cap",
		["piece_white_marble_column_6_3"] = "Column Line Base",
		["piece_white_marble_column_8_1"] = "Medium Column Section",
		["piece_white_marble_column_8_3"] = "Medium Column Top",
		["piece_white_marble_column_8_4"] = "Medium Column Base"
	};






	/// <summary>
	/// 10 entries, each costing 2 WhiteMarble_RS and no Gold. Two keys share the display name Wall
	/// Support.
	/// </summary>
	private static Dictionary<string, string> counterforts = new()
	{
		["piece_white_marble_contreforce_1"] = "Wall Support",
		["piece_white_marble_contreforce_2"] = "Wall Support",
		["piece_white_marble_contreforce_2_1"] = "Slim Wall Support",
		["piece_white_marble_contreforce_2_2"] = "Gold Detail",
		["piece_white_marble_contreforce_3"] = "Wall Leaf",
		["piece_white_marble_contreforce_3_1"] = "Counterfort Base",
		["piece_white_marble_contreforce_3_2"] = "Counterfort Section",
		["piece_white_marble_contreforce_3_3"] = "Counterfort Top",
		["piece_white_marble_contreforce_4"] = "Counterfort Support",
		["piece_white_marble_contreforce_5"] = "Double Wall Leaf"
	};






	/// <summary>
	/// 3 entries at 2 WhiteMarble_RS each.
	/// </summary>
	private static Dictionary<string, string> cornices = new()
	{
		["piece_white_marble_cornice_1"] = "Cornice",
		["piece_white_marble_cornice_2"] = "Cornice Detail",
		["piece_white_marble_cornice_3"] = "Cornice Leaf"
	};






	/// <summary>
	/// 10 entries at 2 WhiteMarble_RS plus 1 Gold each.
	/// </summary>
	private static Dictionary<string, string> deco = new()
	{
		["piece_white_marble_deco_1"] = "Wing Deco",
		["piece_white_marble_deco_2"] = "Horn Deco",
		["piece_white_marble_deco_3"] = "Carved Deco",
		["piece_white_marble_deco_4"] = "Wall Deco",
		["piece_white_marble_deco_5"] = "Deco Base",
		["piece_white_marble_deco_6"] = "Ornament Deco",
		["piece_white_marble_deco_7"] = "Ornament Deco",
		["piece_white_marble_deco_8"] = "Ornament",
		["piece_white_marble_deco_9"] = "Ceiling Deco",
		["piece_white_marble_deco_10"] = "Gold Deco"
	};






	/// <summary>
	/// 5 entries at 2 WhiteMarble_RS plus 1 Gold each. Several keys share a display name.
	/// </summary>
	private static Dictionary<string, string> flats = new()
	{
		["piece_white_marble_flat_1"] = "Wall Ornament",
		["piece_white_marble_flat_2"] = "Wall Ornament",
		["piece_white_marble_flat_3"] = "Wall Ornament",
		["piece_white_marble_flat_4"] = "Half Ornament",
		["piece_white_marble_flat_5"] = "Half Ornament"
	};






	/// <summary>
	/// 3 entries at 5 WhiteMarble_RS plus 1 Gold each.
	/// </summary>
	private static Dictionary<string, string> pillars = new()
	{
		["piece_white_marble_pillar_1"] = "Pillar",
		["piece_white_marble_pillar_2"] = "Tapered Pillar",
		["piece_white_marble_pillar_3"] = "Capped Pillar"
	};






	/// <summary>
	/// 2 entries at 4 WhiteMarble_RS each.
	/// </summary>
	private static Dictionary<string, string> walls = new()
	{
		["piece_white_marble_wall_1"] = "Wall Detail",
		["piece_white_marble_wall_2"] = "Large Wall Detail"
	};






	/// <summary>
	/// 8 entries at 1 WhiteMarble_RS plus 2 Gold, with stone effects.
	/// </summary>
	private static Dictionary<string, string> windows = new()
	{
		["piece_white_marble_window_1_1"] = "Square Window Base",
		["piece_white_marble_window_1_2"] = "Square Window Section",
		["piece_white_marble_window_1_3"] = "Square Window Detail",
		["piece_white_marble_window_1_4"] = "Square Window Cap",
		["piece_white_marble_window_1_5"] = "Square Window Top",
		["piece_white_marble_window_3_1"] = "Rounded Window Section",
		["piece_white_marble_window_3_2"] = "Rounded Window Top",
		["piece_white_marble_window_3_3"] = "Rounded Window Base"
	};


	/// <summary>
	/// 5 entries at 2 Gold only, built at the StoneCutter but given the metal effect lists. Unlike
	/// the poles, their material type is not changed.
	/// </summary>
	private static Dictionary<string, string> goldWindows = new()
	{
		["piece_white_marble_window_2_1"] = "Gold Window Base",
		["piece_white_marble_window_2_2"] = "Gold Window Section",
		["piece_white_marble_window_2_3"] = "Gold Window Detail",
		["piece_white_marble_window_2_4"] = "Gold Window Cap",
		["piece_white_marble_window_2_5"] = "Gold Window Top"
	};






	/// <summary>
	/// Material names that SetupMaterials loads from the bundle. The capacity of 9 matches the
	/// entry count; adding a name just grows the list.
	/// </summary>
	private static List<string> materials = new(9)
	{
		"Details",
		"Heaven_Castle_1_2",
		"Heaven_Castle_1_4",
		"Heaven_Castle_2_1",
		"Heaven_Castle_2_1_el",
		"Heaven_Castle_2_2",
		"Heaven_Castle_2_3",
		"Heaven_Castle_3_1",
		"Heaven_Castle_3_2"
	};






	/// <summary>
	/// Kept after SetupBrazier so that LoadBrazierAssets can patch the same prefab later. It is
	/// null until Setup has run.
	/// </summary>
	private static PieceManager.BuildPiece brazier;
	/// <summary>
	/// Set at the end of LoadBrazierAssets even when neither source prefab was found, so a later
	/// call does not retry.
	/// </summary>
	private static bool brazier_loaded;
	/// <summary>
	/// Set at the end of CreateWhiteMarble whether or not BlackMarble was found.
	/// </summary>
	private static bool item_loaded;
	/// <summary>
	/// Set only after both white effects have been registered.
	/// </summary>
	private static bool vfx_loaded;
	/// <summary>
	/// SetupVfx creates this from the black marble effect material plus the white texture. It is
	/// shared by both white effects and by the WhiteMarble_RS item mesh, and stays null until
	/// SetupVfx runs.
	/// </summary>
	private static Material white_marble_item;

	/// <summary>
	/// Loaded by the static initializer the first time Assets is touched, before any method body
	/// runs. Every white material cloned in this class takes it as mainTexture. SetupMaterials asks
	/// RegisterAssetBundle for the same bundle again.
	/// </summary>
	private static readonly Texture2D white_marble_texture = PieceManager.PiecePrefabManager
		.RegisterAssetBundle("white_castle_bundle", "assets")
		.LoadAsset<Texture2D>("white_marble_d");

	// Key is the black marble prefab, tuple value 0 is the new prefab name, value 1 is Friendly Name
	private static Dictionary<string, (string, string)> marbles = new()
	{
		["blackmarble_1x1"] = ("piece_white_marble_1x1", "White Marble 1x1x1"),
		["blackmarble_2x1x1"] = ("piece_white_marble_2x1x1", "White Marble 2x1x1"),
		["blackmarble_2x2_enforced"] = ("piece_white_marble_2x2_enforced", "White Marble 2x2x2 Enforced"),
		["blackmarble_2x2x1"] = ("piece_white_marble_2x2x1", "White Marble 2x2x1"),
		["blackmarble_2x2x2"] = ("piece_white_marble_2x2x2", "White Marble 2x2x2"),
		["blackmarble_arch"] = ("piece_white_marble_arch", "White Marble Arch"),
		["blackmarble_base_1"] = ("piece_white_marble_base_1", "White Marble Plinth"),
		["blackmarble_base_2"] = ("piece_white_marble_base_2", "White Marble Plinth Wide"),
		["blackmarble_basecorner"] = ("piece_white_marble_base_corner", "White Marble Plinth Corner"),
		["blackmarble_column_1"] = ("piece_white_marble_column_1", "White Marble Column Small"),
		["blackmarble_column_2"] = ("piece_white_marble_column_2", "White Marble Column Wide"),
		["blackmarble_column_3"] = ("piece_white_marble_column_3", "White Marble Column Tall"),
		["blackmarble_floor"] = ("piece_white_marble_floor", "White Marble Floor"),
		["blackmarble_floor_triangle"] = ("piece_white_marble_floor_triangle", "White Marble Floor Triangle"),
		["blackmarble_out_1"] = ("piece_white_marble_out_1", "White Marble Cornice"),
		["blackmarble_out_2"] = ("piece_white_marble_out_2", "White Marble Cornice Wide"),
		["blackmarble_outcorner"] = ("piece_white_marble_outcorner", "White Marble Cornice Corner"),
		["blackmarble_slope_1x2"] = ("piece_white_marble_slope_1x2", "White Marble Slope 1x2"),
		["blackmarble_slope_inverted_1x2"] = ("piece_white_marble_slope_inverted_1x2", "White Marble Slope Inverted 1x2"),
		["blackmarble_stair"] = ("piece_white_marble_stair", "White Marble Stair"),
		["blackmarble_tile_floor_1x1"] = ("piece_white_marble_tile_floor_1x1", "White Marble Tile Floor 1x1"),
		["blackmarble_tile_floor_2x2"] = ("piece_white_marble_tile_floor_2x2", "White Marble Tile Floor 2x2"),
		["blackmarble_tile_wall_1x1"] = ("piece_white_marble_tile_wall_1x1", "White Marble Tile Wall 1x1"),
		["blackmarble_tile_wall_2x2"] = ("piece_white_marble_tile_wall_2x2", "White Marble Tile Wall 2x2"),
		["blackmarble_tile_wall_2x4"] = ("piece_white_marble_tile_wall_2x4", "White Marble Tile Wall 2x4"),
		["blackmarble_tip"] = ("piece_white_marble_tip", "White Marble Quarter Spire")
	};

	/// <summary>
	/// Each table-driven setup method follows these steps. It builds the piece from the bundle
	/// prefab named by the key, then sets the English name, an empty description, the White Castle
	/// category, usage, cost and station. Finally it overwrites the effect lists on the prefab's
	/// Piece and WearNTear. The families differ only in table, cost and, for metal pieces, station
	/// and effects.
	/// </summary>
	private static void SetupArches()
	{
		foreach (var arch in arches)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", arch.Key, "assets");

			piece.Name.English(arch.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			// One arch costs 2 WhiteMarble_RS plus 1 Gold. WhiteMarble_RS is the item that
			// CreateWhiteMarble makes under that exact name.
			piece.RequiredItems.Add("WhiteMarble_RS", 2, true);
			piece.RequiredItems.Add("Gold", 1, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			// Both components are used without null checks, so every bundle prefab listed in a
			// table must carry a Piece and a WearNTear.
			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			// Effects are listed by prefab name. vfx_WhiteMarbleDestroyed and vfx_WhiteMarbleHit
			// are the clones that SetupVfx registers under those names.
			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}
	}

	/// <summary>
	/// Builds 89 bundle pieces: 7 arches, 4 beams, 2 poles, the bell, the brazier, 28 columns, 10
	/// counterforts, 3 cornices, 10 decorations, 5 flats, 3 pillars, 2 walls and 13 windows. It
	/// then adjusts the bundle materials. Unlike the other public methods, it has no loaded flag.
	/// </summary>
	public static void Setup()
	{
		SetupArches();
		SetupBeams();
		SetupPoles();
		SetupBell();
		// Fills the brazier field. LoadBrazierAssets reads that field, so it must be called after
		// Setup.
		SetupBrazier();
		SetupColumns();
		SetupCounterforts();
		SetupCornices();
		SetupDeco();
		SetupFlats();
		SetupPillars();
		SetupWalls();
		SetupWindows();
		SetupMaterials();
	}

	/// <summary>
	/// Same steps as SetupArches, with a marble-only cost of 4 WhiteMarble_RS per beam.
	/// </summary>
	private static void SetupBeams()
	{
		foreach (var beam in beams)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", beam.Key, "assets");

			piece.Name.English(beam.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("WhiteMarble_RS", 4, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}
	}

	/// <summary>
	/// Differs from the stone families in four ways: BlackForge station, Gold-only cost, metal
	/// material type, and metal effects. The effects are wood-pole placement with a metal hammer
	/// sound, a single destroy sound and a spark hit.
	/// </summary>
	private static void SetupPoles()
	{
		foreach (var pole in poles)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", pole.Key, "assets");

			piece.Name.English(pole.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("Gold", 2, true);

			piece.Crafting.Set(PieceManager.CraftingTable.BlackForge);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			// Without this, the prefab keeps the material type it has in the bundle.
			wearntear.m_materialType = WearNTear.MaterialType.Metal;

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_wood_pole",
				"sfx_build_hammer_metal"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"sfx_metal_blocked"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_HitSparks"
			});
		}
	}

	/// <summary>
	/// Runs the shared steps over two tables. The second loop only adds 1 Gold:
	/// piece_white_marble_column_1_2 costs 5 WhiteMarble_RS, while piece_white_marble_column_1_1
	/// costs 5 WhiteMarble_RS plus 1 Gold.
	/// </summary>
	private static void SetupColumns()
	{
		foreach (var column in columns)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", column.Key, "assets");

			piece.Name.English(column.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("WhiteMarble_RS", 5, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}

		// Same as the loop above, plus 1 Gold per piece.
		foreach (var column in goldColumns)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", column.Key, "assets");

			piece.Name.English(column.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("WhiteMarble_RS", 5, true);
			piece.RequiredItems.Add("Gold", 1, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}
	}

	/// <summary>
	/// Same steps as SetupArches at 2 WhiteMarble_RS per piece, with no Gold.
	/// </summary>
	private static void SetupCounterforts()
	{
		foreach (var counterfort in counterforts)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", counterfort.Key, "assets");

			piece.Name.English(counterfort.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("WhiteMarble_RS", 2, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}
	}

	/// <summary>
	/// Same steps as SetupArches at 2 WhiteMarble_RS per cornice.
	/// </summary>
	private static void SetupCornices()
	{
		foreach (var cornice in cornices)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", cornice.Key, "assets");

			piece.Name.English(cornice.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("WhiteMarble_RS", 2, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}
	}

	/// <summary>
	/// Same steps as SetupArches; each decoration costs 2 WhiteMarble_RS and 1 Gold.
	/// </summary>
	private static void SetupDeco()
	{
		foreach (var decoration in deco)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", decoration.Key, "assets");

			piece.Name.English(decoration.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("WhiteMarble_RS", 2, true);
			piece.RequiredItems.Add("Gold", 1, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}
	}

	/// <summary>
	/// Same steps and cost as SetupDeco, run over the flats table.
	/// </summary>
	private static void SetupFlats()
	{
		foreach (var flat in flats)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", flat.Key, "assets");

			piece.Name.English(flat.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("WhiteMarble_RS", 2, true);
			piece.RequiredItems.Add("Gold", 1, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}
	}

	/// <summary>
	/// Same steps as SetupArches with the column cost plus gold: 5 WhiteMarble_RS and 1 Gold.
	/// </summary>
	private static void SetupPillars()
	{
		foreach (var pillar in pillars)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", pillar.Key, "assets");

			piece.Name.English(pillar.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("WhiteMarble_RS", 5, true);
			piece.RequiredItems.Add("Gold", 1, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}
	}

	/// <summary>
	/// Same steps as SetupBeams, 4 WhiteMarble_RS per wall.
	/// </summary>
	private static void SetupWalls()
	{
		foreach (var wall in walls)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", wall.Key, "assets");

			piece.Name.English(wall.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("WhiteMarble_RS", 4, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}
	}

	/// <summary>
	/// Plain windows cost 1 WhiteMarble_RS and 2 Gold and get stone effects. Gold windows cost 2
	/// Gold and get the metal effect lists. Both loops use the StoneCutter.
	/// </summary>
	private static void SetupWindows()
	{
		foreach (var window in windows)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", window.Key, "assets");

			piece.Name.English(window.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("WhiteMarble_RS", 1, true);
			piece.RequiredItems.Add("Gold", 2, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_stone_wall_2x1",
				"sfx_build_hammer_stone"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleDestroyed",
				"sfx_rock_destroyed"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_WhiteMarbleHit",
				"sfx_rock_hit"
			});
		}

		// Gold windows reuse the pole effect lists but keep the prefab's own material type.
		foreach (var window in goldWindows)
		{
			var piece = new PieceManager.BuildPiece("white_castle_bundle", window.Key, "assets");

			piece.Name.English(window.Value);
			piece.Description.English("");
			piece.Category.Set("White Castle");
			piece.Usage.Set(Piece.UsageTagFlags.UsableFromBoth);

			piece.RequiredItems.Add("Gold", 2, true);

			piece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

			piece.Snapshot(1.3f);

			var pieceComponent = piece.Prefab.GetComponent<Piece>();
			var wearntear = piece.Prefab.GetComponent<WearNTear>();

			pieceComponent.m_placeEffect = new EffectListRef(new string[]
			{
				"vfx_Place_wood_pole",
				"sfx_build_hammer_metal"
			});
			wearntear.m_destroyedEffect = new EffectListRef(new string[]
			{
				"sfx_metal_blocked"
			});
			wearntear.m_hitEffect = new EffectListRef(new string[]
			{
				"vfx_HitSparks"
			});
		}
	}

	/// <summary>
	/// Builds a single piece instead of a table: 10 Gold at the BlackForge, tagged Bell, with the
	/// bell sound added to its hit effects.
	/// </summary>
	private static void SetupBell()
	{
		var piece = new PieceManager.BuildPiece("white_castle_bundle", "piece_white_marble_bell", "assets");

		piece.Name.English("Golden Bell");
		piece.Description.English("");
		piece.Category.Set("White Castle");
		piece.Usage.Set(Piece.UsageTagFlags.Bell);

		piece.RequiredItems.Add("Gold", 10, true);

		piece.Crafting.Set(PieceManager.CraftingTable.BlackForge);

		piece.Snapshot(1.3f);

		var pieceComponent = piece.Prefab.GetComponent<Piece>();
		var wearntear = piece.Prefab.GetComponent<WearNTear>();

		pieceComponent.m_placeEffect = new EffectListRef(new string[]
		{
			"vfx_Place_wood_pole",
			"sfx_build_hammer_metal"
		});
		wearntear.m_destroyedEffect = new EffectListRef(new string[]
		{
			"sfx_metal_blocked"
		});
		// Hitting the bell plays sfx_fader_bell along with the sparks.
		wearntear.m_hitEffect = new EffectListRef(new string[]
		{
			"vfx_HitSparks",
			"sfx_fader_bell"
		});
		// Sets the prefab's WearNTear health to 5000; the other pieces keep the health from their
		// prefab.
		wearntear.m_health = 5000;

		// The Bell component is added in code, so the bundle prefab does not need to carry it.
		piece.Prefab.AddComponent<Bell>();
	}

	/// <summary>
	/// Stores the piece in the brazier field instead of a local so that LoadBrazierAssets can patch
	/// the same prefab later. It costs 5 Gold and 10 Coal at the BlackForge. Fuel, sound and
	/// particle details are copied in later from other prefabs.
	/// </summary>
	private static void SetupBrazier()
	{
		Assets.brazier = new PieceManager.BuildPiece("white_castle_bundle", "piece_white_marble_brazier", "assets");

		Assets.brazier.Name.English("Golden Brazier");
		Assets.brazier.Description.English("");
		Assets.brazier.Category.Set("White Castle");
		Assets.brazier.Usage.Set(Piece.UsageTagFlags.Fireplace);

		Assets.brazier.RequiredItems.Add("Gold", 5, true);
		Assets.brazier.RequiredItems.Add("Coal", 10, true);

		Assets.brazier.Crafting.Set(PieceManager.CraftingTable.BlackForge);

		Assets.brazier.Snapshot(1.3f);

		var pieceComponent = Assets.brazier.Prefab.GetComponent<Piece>();
		var wearntear = Assets.brazier.Prefab.GetComponent<WearNTear>();

		pieceComponent.m_placeEffect = new EffectListRef(new string[]
		{
			"vfx_Place_wood_pole",
			"sfx_build_hammer_metal"
		});
		wearntear.m_destroyedEffect = new EffectListRef(new string[]
		{
			"sfx_metal_blocked"
		});
		wearntear.m_hitEffect = new EffectListRef(new string[]
		{
			"vfx_HitSparks"
		});
	}

	/// <summary>
	/// Patches the brazier prefab once from two prefabs. Morkhalla_firepit supplies the coal
	/// meshes, the fire loop sound, particle materials and fuel settings. fire_pit supplies snow
	/// melting, the firework item list and the fire prefab. Either source may be missing; its part
	/// is then skipped. Assets.brazier is read without a null check, so Setup must have run.
	/// </summary>
	public static void LoadBrazierAssets()
	{
		if (brazier_loaded) return;

		if (PrefabManager.TryGetPrefab("Morkhalla_firepit", out var source))
		{
			SetupCoalMesh(source, Assets.brazier.Prefab);
			SetupSfx(source, Assets.brazier.Prefab);
			SetupParticles(source, Assets.brazier.Prefab);
			SetupFireplace(source, Assets.brazier.Prefab);
		}

		// The source check and the target check are separate, so these four fields are copied only
		// when both prefabs carry a Fireplace.
		if (PrefabManager.TryGetPrefab("fire_pit", out var firePit) && firePit.TryGetComponent(out Fireplace firePitFireplace))
		{
			if (Assets.brazier.Prefab.TryGetComponent(out Fireplace target))
			{
				target.m_snowMelter = firePitFireplace.m_snowMelter;
				target.m_snowMelterInterval = firePitFireplace.m_snowMelterInterval;
				target.m_fireworkItemList = firePitFireplace.m_fireworkItemList;
				target.m_firePrefab = firePitFireplace.m_firePrefab;
			}
		}

		// Reached even when neither source prefab was found.
		brazier_loaded = true;
	}

	// Good fuel and refuel effect
	private static void SetupFireplace(GameObject source, GameObject target)
	{
		// Copies only when both prefabs have a Fireplace; otherwise the brazier keeps its own fuel
		// item and refuel effects.
		if (source.TryGetComponent(out Fireplace sourceFireplace) && target.TryGetComponent(out Fireplace targetFireplace))
		{
			targetFireplace.m_fuelItem = sourceFireplace.m_fuelItem;
			targetFireplace.m_fuelAddedEffects = sourceFireplace.m_fuelAddedEffects;
		}
	}

	//Better coal mesh
	private static void SetupCoalMesh(GameObject source, GameObject target)
	{
		// Every child under the brazier's coals node takes the source model's mesh and materials.
		// Any child with a MeshCollider also takes the source collider mesh, even if it has no
		// filter or renderer. The coals, New/model and New/collider paths are used without null
		// checks, so they must all exist.
		var coal = target.transform.Find("coals");
		var model = source.transform.Find("New/model");
		var colliderMesh = source.transform.Find("New/collider").GetComponent<MeshCollider>().sharedMesh;
		// If the source model lacks either component, nothing under coals changes, collider meshes
		// included.
		if (model.TryGetComponent<MeshFilter>(out MeshFilter modelFilter) && model.TryGetComponent<MeshRenderer>(out MeshRenderer modelRenderer))
		{
			for (var i = 0; i < coal.childCount; i++)
			{
				var child = coal.GetChild(i);
				if (child.TryGetComponent<MeshFilter>(out MeshFilter childFilter) && child.TryGetComponent<MeshRenderer>(out MeshRenderer childRenderer))
				{
					childFilter.sharedMesh = modelFilter.sharedMesh;
					childRenderer.sharedMaterials = modelRenderer.sharedMaterials;
				}

				if (child.TryGetComponent<MeshCollider>(out var childCollider))
				{
					childCollider.sharedMesh = colliderMesh;
				}
			}
		}
	}

	// Better placement sfx, burn sfx
	private static void SetupSfx(GameObject source, GameObject target)
	{
		// Both prefabs must have _enabled_high/sfx_fire_loop with a ZSFX and an AudioSource. Only
		// the clip list and mixer group are copied; the target's other AudioSource settings stay
		// as they are.
		var firepitSfx = source.transform.Find("_enabled_high/sfx_fire_loop");
		var targetSfx = target.transform.Find("_enabled_high/sfx_fire_loop");

		targetSfx.GetComponent<ZSFX>().m_audioClips = firepitSfx.GetComponent<ZSFX>().m_audioClips;
		targetSfx.GetComponent<AudioSource>().outputAudioMixerGroup = firepitSfx.GetComponent<AudioSource>().outputAudioMixerGroup;
	}

	// Better particles
	private static void SetupParticles(GameObject source, GameObject target)
	{
		// Particle children are paired by index, so the target's Particles node needs at least as
		// many children as the source's, in matching order. A pair is skipped when either side has
		// no Renderer.
		var sourceParts = source.transform.Find("_enabled_high/Particles");
		var targetParts = target.transform.Find("_enabled_high/Particles");

		for (var i = 0; i < sourceParts.childCount; i++)
		{
			var child = sourceParts.GetChild(i);
			var targetChild = targetParts.GetChild(i);
			if (child.TryGetComponent<Renderer>(out Renderer renderer) && targetChild.TryGetComponent<Renderer>(out Renderer targetRenderer))
			{
				targetRenderer.sharedMaterials = renderer.sharedMaterials;
			}
		}
		// The low-quality smoke lives under _enabled_low, not under the Particles node walked
		// above, so it is copied on its own.
		target.transform.Find("_enabled_low/smok_small").GetComponent<Renderer>().sharedMaterials = source.transform.Find("_enabled_low/smok_small").GetComponent<Renderer>().sharedMaterials;
	}

	/// <summary>
	/// Clones the BlackMarble item under PrefabManager.root and renames it WhiteMarble_RS, the name
	/// every piece cost above asks for. It then registers the clone through ItemManager with its
	/// recipe. The mesh takes white_marble_item, so SetupVfx must run first; otherwise the material
	/// array holds a single null entry.
	/// </summary>
	public static void CreateWhiteMarble()
	{
		if (item_loaded) return;

		// If BlackMarble is not found, no item is made, yet item_loaded still becomes true below.
		if (PrefabManager.TryGetPrefab("BlackMarble", out var blackMarble))
		{
			var clone = UnityEngine.Object.Instantiate(blackMarble, PrefabManager.root);
			clone.name = "WhiteMarble_RS";

			var itemdrop = clone.GetComponent<ItemDrop>();
			// Sets the internal name and description on the clone's shared item data. The English
			// display name is set separately through item.Name.
			itemdrop.m_itemData.m_shared.m_name = "item_white_marble";
			itemdrop.m_itemData.m_shared.m_description = "item_white_marble_desc";
			// GetComponentInChildren returns the first MeshRenderer found, so only that renderer
			// is given the white material.
			clone.GetComponentInChildren<MeshRenderer>().sharedMaterials = new Material[] { white_marble_item };

			var item = new ItemManager.Item(clone, false);

			item.Name.English("White Marble");
			item.Description.English("");

			item.Snapshot(1.3f);

			// One craft turns 5 BlackMarble and 1 AncientCoin into 10 WhiteMarble_RS. That is
			// enough for 5 arches at 2 each, or 2 columns at 5 each.
			item.RequiredItems.Add("BlackMarble", 5, 0);
			item.RequiredItems.Add("AncientCoin", 1, 0);

			item.Crafting.Add(ItemManager.CraftingTable.StoneCutter, 1);
			item.CraftAmount = 10;
		}

		item_loaded = true;
	}

	/// <summary>
	/// Loads each listed material from the bundle and wraps it in a MaterialData for the piece
	/// shader. Each gets metallic 0.5, glossiness 0.8 and a zero emission color.
	/// </summary>
	private static void SetupMaterials()
	{
		var assetBundle = PiecePrefabManager.RegisterAssetBundle("white_castle_bundle", "assets");

		foreach (var materialName in materials)
		{
			var material = assetBundle.LoadAsset<Material>(materialName);
			var materialData = new MaterialData(material, MaterialReplacer.ShaderType.PieceShader);

			materialData.floatProps["_Metallic"] = 0.5f;
			materialData.floatProps["_Glossiness"] = 0.8f;
			// All four components are zero, so the emission color is black.
			materialData.vectorProps["_EmissionColor"] = Vector4.zero;
		}
	}

	/// <summary>
	/// Makes white versions of the black marble destroy and hit effects, once. Each is cloned under
	/// PrefabManager.root, renamed to the name the pieces' effect lists use, given
	/// white_marble_item on its first child's renderer, and registered.
	/// </summary>
	public static void SetupVfx()
	{
		if (vfx_loaded) return;

		PrefabManager.TryGetPrefab("vfx_MarbleDestroyed", out GameObject black_destroyed);
		PrefabManager.TryGetPrefab("vfx_MarbleHit", out GameObject black_hit);

		// Held true while the two clones are instantiated and reset to false before the loaded
		// flag is set.
		ZNetView.m_forceDisableInit = true;

		var white_destroyed = UnityEngine.Object.Instantiate(black_destroyed, PrefabManager.root);
		white_destroyed.name = "vfx_WhiteMarbleDestroyed";

		// Only the first child's Renderer is retextured, so the effect prefab must have at least
		// one child, and that child needs a Renderer.
		Renderer renderer = white_destroyed.transform.GetChild(0).gameObject.GetComponent<Renderer>();

		Material material = renderer.sharedMaterial;

		// The copy keeps the black material's shader and settings and swaps only mainTexture. The
		// original effect, whose renderer is not touched, stays black.
		white_marble_item = new Material(material)
		{
			name = "white_marble_item",
		};

		white_marble_item.mainTexture = white_marble_texture;

		renderer.sharedMaterial = white_marble_item;
		PrefabManager.Register(white_destroyed);

		var white_hit = UnityEngine.Object.Instantiate(black_hit, PrefabManager.root);
		white_hit.name = "vfx_WhiteMarbleHit";

		var hitRenderer = white_hit.transform.GetChild(0).gameObject.GetComponent<Renderer>();

		// The hit effect reuses the same material object instead of a second copy. A change to
		// white_marble_item therefore shows in both effects and on the item.
		hitRenderer.sharedMaterial = white_marble_item;

		PrefabManager.Register(white_hit);

		ZNetView.m_forceDisableInit = false;

		vfx_loaded = true;
	}

	/// <summary>
	/// One-shot flag for SetupWhiteMarblePieces. It is set at the end even if some black marble
	/// prefabs were missing.
	/// </summary>
	private static bool loaded_white_marble;

	/// <summary>
	/// For each of the 26 black marble prefabs that can be found, it makes a white clone under
	/// PrefabManager.root. It swaps the three known black marble materials for white copies and
	/// sets white effects and the HardToBreak material type. Then it registers the clone and wraps
	/// it as a White Castle build piece. Missing prefabs are skipped one at a time.
	/// </summary>
	public static void SetupWhiteMarblePieces()
	{
		if (loaded_white_marble) return;

		// The three white materials are created on first sight and then shared by every matching
		// renderer of every clone in this call. All white marble pieces therefore use at most
		// three material objects.
		Material whitemarble = null;
		Material whitemarble_worn = null;
		Material whitemarble_movable = null;

		foreach (var marble in marbles)
		{

			// The key is the black marble prefab to copy; the tuple supplies the clone's prefab
			// name and its English display name.
			if (PrefabManager.TryGetPrefab(marble.Key, out var prefab))
			{
				var (prefabName, displayName) = marble.Value;

				var instance = UnityEngine.Object.Instantiate(prefab, PrefabManager.root);
				instance.name = prefabName;

				// Passing true includes inactive children, so renderers on inactive objects are
				// retextured as well.
				var renderers = instance.GetComponentsInChildren<MeshRenderer>(true);

				foreach (var renderer in renderers)
				{
					var material = renderer.sharedMaterial;

					// Matching is by exact material name. Renderers with any other material fall
					// to the default case and keep it unchanged.
					switch (material.name)
					{
						case "blackmarble":
							// The first renderer with blackmarble creates whitemarble; every later
							// one, even in another clone, reuses it.
							if (whitemarble == null)
							{
								whitemarble = new Material(material)
								{
									name = "whitemarble",
								};

								whitemarble.mainTexture = white_marble_texture;
							}

							// This assignment runs for every matching renderer, not only when
							// the material was just made.
							renderer.sharedMaterial = whitemarble;
							break;
						case "blackmarble_worn":
							if (whitemarble_worn == null)
							{
								whitemarble_worn = new Material(material)
								{
									name = "whitemarble_worn",
								};

								whitemarble_worn.mainTexture = white_marble_texture;
							}

							renderer.sharedMaterial = whitemarble_worn;
							break;
						case "blackmarble_movable":
							if (whitemarble_movable == null)
							{
								whitemarble_movable = new Material(material)
								{
									name = "whitemarble_movable",
								};

								whitemarble_movable.mainTexture = white_marble_texture;
							}

							renderer.sharedMaterial = whitemarble_movable;
							break;
						default:
							break;
					}
				}

				var piece = instance.GetComponent<Piece>();
				var wearntear = instance.GetComponent<WearNTear>();

				wearntear.m_destroyedEffect = new EffectListRef(new string[]
				{
					"vfx_WhiteMarbleDestroyed",
					"sfx_rock_destroyed"
				});
				wearntear.m_hitEffect = new EffectListRef(new string[]
				{
					"vfx_WhiteMarbleHit",
					"sfx_rock_hit"
				});
				// HardToBreak replaces whatever material type the black marble prefab had.
				wearntear.m_materialType = WearNTear.MaterialType.HardToBreak;

				// Inherited name and description are cleared; the English name and empty
				// description are set through buildPiece below.
				piece.m_name = "";
				piece.m_description = "";

				// Registered under the new white name before BuildPiece wraps it.
				PrefabManager.Register(instance);

				var buildPiece = new PieceManager.BuildPiece(instance);

				buildPiece.Name.English(displayName);
				buildPiece.Description.English("");
				buildPiece.Category.Set("White Castle");
				buildPiece.Crafting.Set(PieceManager.CraftingTable.StoneCutter);

				// The cost is the sum of all resource amounts on the cloned Piece, paid entirely
				// in WhiteMarble_RS. A prefab needing 6 of one item and 2 of another costs 8
				// WhiteMarble_RS; an empty resource list gives 0.
				var totalAmount = piece.m_resources.Sum(r => r.m_amount);

				buildPiece.RequiredItems.Add("WhiteMarble_RS", totalAmount, true);

				buildPiece.Snapshot(1.3f);
			}
		}

		// Set once the loop ends, whether or not every prefab was found.
		loaded_white_marble = true;
	}
}
