/*
 * Tests FN, the shared helper class. Its pool is CreateGameObject and DestroyObject, tracked
 * through the ResourcesActive component on each copy and emptied by ObjectListClear or MoveScene.
 * The tests also cover the encrypted string settings kept in PlayerPrefs.json, and the angle,
 * colour, string, byte and struct helpers, each checked against small worked values.
 */
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

public class FNTests : GameTest
{
	/// <summary>
	/// The prefab is made inactive so that it never runs or shows itself; copies made from it still
	/// come out active.
	/// </summary>
	static GameObject Prefab(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	[Fact]
	public void PoolReusesObjectsAndTakesBackChildren()
	{
		GameObject prefab = Prefab("Thing");
		GameObject a = FN.CreateGameObject(null, prefab, new Vector3(1, 2, 0), Vector3.zero);
		Assert.True(a.activeSelf);
		Assert.Equal(new Vector3(1, 2, 0), a.transform.position);
		Assert.True(a.GetComponent<ResourcesActive>().IsActive);

		// DestroyObject on a pooled copy only deactivates it and clears IsActive. The next Create
		// with the same prefab hands back that same object at the new position.
		FN.DestroyObject(a);
		Assert.False(a.activeSelf);
		Assert.False(a.GetComponent<ResourcesActive>().IsActive);
		GameObject b = FN.CreateGameObject(null, prefab, new Vector3(5, 5, 0), Vector3.zero);
		Assert.Same(a, b);
		Assert.Equal(new Vector3(5, 5, 0), b.transform.localPosition);

		// Two pooled objects destroyed by Unity in front of a live one: the live one comes back.
		GameObject[] queued = new GameObject[3];
		for (int i = 0; i < 3; i++) queued[i] = FN.CreateGameObject(null, prefab, Vector3.zero, Vector3.zero);
		foreach (GameObject go in queued) FN.DestroyObject(go);
		// Entries that Unity has destroyed while they sat in the pool are skipped, and the live
		// entry is handed back.
		Object.Destroy(queued[0]);
		Object.Destroy(queued[1]);
		Assert.Same(queued[2], FN.CreateGameObject(null, prefab, Vector3.zero, Vector3.zero));

		// Three pooled children under a pooled parent: every one goes back to the pool.
		GameObject parent = FN.CreateGameObject(null, Prefab("Parent"), Vector3.zero, Vector3.zero);
		GameObject childPrefab = Prefab("Child");
		GameObject[] children = new GameObject[3];
		for (int i = 0; i < 3; i++) children[i] = FN.CreateGameObject(parent.transform, childPrefab, new Vector3(i, 0, 0), Vector3.zero);
		Assert.Equal(3, parent.transform.childCount);
		// With true, the children are detached and pooled as well, so the parent is left with
		// none.
		FN.DestroyObject(parent, true);
		Assert.Equal(0, parent.transform.childCount);
		foreach (GameObject child in children)
		{
			Assert.False(child.activeSelf);
			Assert.Null(child.transform.parent);
		}
		// A new request for the child prefab is served from those three.
		Assert.Contains(FN.CreateGameObject(null, childPrefab, Vector3.zero, Vector3.zero), children);

		// Not from the pool: destroyed outright.
		GameObject plain = new GameObject("Plain");
		// An object the pool never made is destroyed; Unity's overloaded == then reports it as
		// null.
		FN.DestroyObject(plain);
		Assert.True(plain == null);

		// ObjectListClear destroys everything pooled, so the next Create builds a new object.
		FN.ObjectListClear();
		Assert.True(b == null);
		Assert.True(children[0] == null);
		Assert.NotSame(b, FN.CreateGameObject(null, prefab, Vector3.zero, Vector3.zero));
	}

	[Fact]
	public void MoveSceneClearsThePoolAndKeepsDontDestroyObjects()
	{
		GameObject pooled = FN.CreateGameObject(null, Prefab("Thing"), Vector3.zero, Vector3.zero);
		GameObject kept = new GameObject("Kept");
		Object.DontDestroyOnLoad(kept);
		GameObject scene = new GameObject("SceneObject");

		// Loading "Next" destroys pooled and scene objects but leaves the one marked
		// DontDestroyOnLoad.
		FN.MoveScene("Next");

		Assert.True(pooled == null);
		Assert.True(scene == null);
		Assert.False(kept == null);
		Assert.Equal("Next", Application.loadedLevelName);
	}

	[Fact]
	public void SettingsAreEncryptedAndComeBackOnThisDevice()
	{
		// A Hangul suffix checks that non-ASCII text survives the round trip, and a key that was
		// never set reads back as an empty string.
		FN.SetString("SaveData", "Data,10,20,1,2 가나");
		Assert.Equal("Data,10,20,1,2 가나", FN.GetString("SaveData"));
		Assert.Equal(string.Empty, FN.GetString("NoSuchKey"));
		// The file sits under m_Dir, because GameTest pointed persistentDataPath there.
		Assert.DoesNotContain("Data,10", File.ReadAllText(Path.Combine(m_Dir, "PlayerPrefs.json")));

		FN.SetString("SaveData", "second");
		Assert.Equal("second", FN.GetString("SaveData"));
	}

	/// <summary>
	/// Sequential layout with a fixed 3-byte array gives the struct a set marshalled size, which
	/// NewStruct and CopyStruct work on.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct Packet
	{
		public int id;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public byte[] data;
	}

	[Fact]
	public void HelpersGiveTheirDocumentedResults()
	{
		// HSL (0, 1, 0.5) is pure red; with saturation 0 every channel equals the lightness, 0.3.
		Vector3 red = FN.HSLToRGB(new Vector3(0f, 1f, 0.5f));
		Assert.Equal(1f, red.x, 4); Assert.Equal(0f, red.y, 4); Assert.Equal(0f, red.z, 4);
		Assert.Equal(new Vector3(0.3f, 0.3f, 0.3f), FN.HSLToRGB(new Vector3(0.7f, 0f, 0.3f)));

		Assert.Equal(Vector3.zero, FN.GetViewAngle360(Vector3.zero, new Vector3(0, 0, 5)));
		Assert.Equal(45f, FN.GetViewAngle360(Vector2.zero, new Vector2(1, 1)), 3);
		Assert.Equal(new Vector3(0, 90, 0), FN.GetAngle360ToDiraion(Vector3.zero, new Vector3(0, 0, 2)));
		Assert.Equal(new Vector3(0, 0.5f, 0), FN.GetViewMissileAngle(Vector3.zero, new Vector3(0, 0, 1)));

		// The radian overload puts π/2 on y, while the degree-and-length overload puts 90° with
		// length 2 on z, so the two work in different planes.
		Vector3 up = FN.GetAngle360ToDiraion(Mathf.PI / 2f);
		Assert.Equal(0f, up.x, 4); Assert.Equal(1f, up.y, 4); Assert.Equal(0f, up.z);
		Vector3 len = FN.GetAngle360ToDiraion(90f, 2f);
		Assert.Equal(0f, len.x, 4); Assert.Equal(0f, len.y); Assert.Equal(2f, len.z, 4);

		// The y component, 7, passes through unchanged while x and z are turned.
		Vector3 turned = FN.MoveDirectionPos(90f, new Vector3(1, 7, 1), new Vector3(2, 0, 1));
		Assert.Equal(1f, turned.x, 4); Assert.Equal(7f, turned.y); Assert.Equal(2f, turned.z, 4);

		// Each component is scaled by 100 and the fraction dropped: 1.237 gives 123 and -0.5 gives
		// -50.
		Assert.Equal(new Vector3(123, -50, 0), FN.ChangeShortFloat(new Vector3(1.237f, -0.5f, 0f)));

		// A limit of 3 drops the Hangul syllable and a limit of 4 keeps it, so that character
		// counts as two toward the limit.
		Assert.Equal("ab", FN.StringCut("ab가", 3));
		Assert.Equal("ab가", FN.StringCut("ab가", 4));

		byte[] buf = { 9, 9, 9, 9 };
		// The 4-byte buffer takes three characters and a terminating zero; a shorter string
		// zero-fills the rest.
		FN.CopyStringByteData(ref buf, "hello");
		Assert.Equal(new byte[] { (byte)'h', (byte)'e', (byte)'l', 0 }, buf);
		FN.CopyStringByteData(ref buf, "a");
		Assert.Equal(new byte[] { (byte)'a', 0, 0, 0 }, buf);

		Assert.True(FN.IsVaildString("!!가"));
		Assert.False(FN.IsVaildString("!?"));

		Packet p = new Packet { id = 5, data = new byte[] { 1, 2, 3 } };
		// NewStruct zeroes id and gives data a fresh 3-byte zero array.
		FN.NewStruct(ref p);
		Assert.Equal(0, p.id);
		Assert.Equal(new byte[3], p.data);
		Packet src = new Packet { id = 8, data = new byte[] { 4, 5, 6 } };
		// CopyStruct copies the values and the array contents but not the array reference.
		FN.CopyStruct(ref p, ref src);
		Assert.Equal(8, p.id);
		Assert.Equal(src.data, p.data);
		Assert.NotSame(src.data, p.data);

		Transform from = new GameObject("From").transform, to = new GameObject("To").transform;
		from.localPosition = new Vector3(1, 2, 3);
		from.localEulerAngles = new Vector3(0, 0, 30);
		from.localScale = new Vector3(2, 2, 2);
		// Local position, rotation and scale are all copied.
		FN.CopyTransform(from, to);
		Assert.Equal(from.localPosition, to.localPosition);
		Assert.Equal(30f, to.localEulerAngles.z, 3);
		Assert.Equal(from.localScale, to.localScale);
	}
}
