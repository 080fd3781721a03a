/*
 * Places field objects the way the game registers them. Each placer takes a pooled copy of a
 * resource prefab, sets its layer, initialises its Player or ItemData and adds it to the
 * GameManager dictionary keyed by its GameObject. Free units and monsters both go to m_MonsterCon,
 * group units to m_MobCon and items to m_ItemCon. The position and group helpers work from the
 * units in m_MobCon.
 */
using System.Linq;
using UnityEngine;

/// <summary>Places things on the field as GameManager's own spawners and LoadPauseGame do.</summary>
static class Field
{
	public static Player Free(GameManager gm, int type, Vector3 pos)
	{
		GameObject go = FN.CreateGameObject(null, ResourcesManager.Load("Unit" + type), pos, Vector3.zero, false);
		go.layer = FN.LAYER_UNIT_2;
		Player p = go.GetComponent<Player>();
		p.m_MyUnit = false;
		p.InitUser(type);
		gm.m_MonsterCon.Add(go, p);
		return p;
	}

	public static Player Mine(GameManager gm, int type, Vector3 pos)
	{
		GameObject go = FN.CreateGameObject(null, ResourcesManager.Load("Unit" + type), pos, Vector3.zero, false);
		go.layer = FN.LAYER_UNIT_1;
		Player p = go.GetComponent<Player>();
		p.InitMyUnit(type);
		p.m_MyUnit = true;
		gm.m_MobCon.Add(go, p);
		return p;
	}

	public static Player Monster(GameManager gm, int kind, Vector3 pos)
	{
		GameObject go = FN.CreateGameObject(null, ResourcesManager.Load("Monster" + kind), pos, Vector3.zero, false);
		// Kind 1 goes to LAYER_UNIT_3 and kind 2 to LAYER_UNIT_4; any other kind goes to
		// LAYER_UNIT_5.
		go.layer = kind == 1 ? FN.LAYER_UNIT_3 : kind == 2 ? FN.LAYER_UNIT_4 : FN.LAYER_UNIT_5;
		Player p = go.GetComponent<Player>();
		p.InitMonster();
		gm.m_MonsterCon.Add(go, p);
		return p;
	}

	public static ItemData Item(GameManager gm, int type, Vector3 pos)
	{
		GameObject go = FN.CreateGameObject(null, ResourcesManager.Load("Item" + type), pos, Vector3.zero, false);
		ItemData data = go.GetComponent<ItemData>();
		gm.m_ItemCon.Add(go, data);
		return data;
	}

	/// <summary>
	/// First throws if m_MobCon is empty, so Near and any test calling First need at least one
	/// group unit.
	/// </summary>
	public static Player First(GameManager gm) { return gm.m_MobCon.Values.First(); }
	public static Vector3 Near(GameManager gm, float dx, float dy) { return First(gm).GetPos() + new Vector3(dx, dy, 0f); }
	/// <summary>
	/// The types are sorted so that assertions can compare whole arrays whatever the dictionary
	/// order.
	/// </summary>
	public static int[] Group(GameManager gm) { return gm.m_MobCon.Values.Select(p => p.m_UnitType).OrderBy(t => t).ToArray(); }
	/// <summary>
	/// Free units are counted by passing 0, which is how RunTests tells them apart from monster
	/// kinds.
	/// </summary>
	public static int Count(GameManager gm, int monster) { return gm.m_MonsterCon.Values.Count(p => p.m_Monster == monster); }

	/// <summary>Whether a copy of the prefab is on screen (Instantiate names it "name(Clone)").</summary>
	public static bool Shown(string prefab) { return GameObject.Find(prefab + "(Clone)") != null; }
}
