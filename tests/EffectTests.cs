using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The effect scripts as the game's scene uses them.</summary>
public class EffectTests : GameTest
{
	[Fact]
	public void EffectsTintFadePulseAndGoBackToThePool()
	{
		Scene s = Start();
		GameManager gm = s.m_Game;

		// A unit of type 10 has a colour list; a hit picks from it, a merge of type 1 uses the body colour.
		Player me = Field.First(gm);
		Player ten = Field.Mine(gm, 10, Field.Near(gm, 0f, 3f));
		ten.RemoveUnit(true, FN.LAYER_UNIT_3);
		GameObject hit = GameObject.Find("Hit(Clone)");
		Color[] tints = hit.GetComponentsInChildren<ParticleSystemRenderer>().SelectMany(r => r.materials).Select(m => m.GetColor("_TintColor")).ToArray();
		Assert.Equal(2, tints.Length);
		Assert.All(tints, c => Assert.Contains(c, ten.m_ColorList));
		Material shared = ((GameObject)Resources.Load("Hit")).GetComponentsInChildren<ParticleSystemRenderer>(true)[0].material;
		Assert.Equal(new Color(0, 0, 0, 0), shared.GetColor("_TintColor"));

		var upgrade = FN.CreateGameObject(null, ResourcesManager.Load("UnitUpgrade"), Vector3.zero, Vector3.zero).GetComponent<SfxHitEvent>();
		upgrade.SetColor(me.m_BodyColor);
		Assert.All(upgrade.GetComponentsInChildren<ParticleSystemRenderer>().SelectMany(r => r.materials), m => Assert.Equal(me.m_BodyColor, m.GetColor("_TintColor")));

		// RemoveObjectTime sends the hit back to the pool after its second.
		s.Wait(0.5f);
		Assert.True(hit.activeSelf);
		s.Wait(0.6f);
		Assert.False(hit.activeSelf);
		Assert.False(hit.GetComponent<ResourcesActive>().IsActive);

		// The link pulses out to m_Size2 in a quarter second while its tint fades.
		Field.Free(gm, 1, Field.Near(gm, 0.5f, 0f));
		s.Frames(1);
		SfxUnitLink link = GameObject.Find("UnitLink(Clone)").GetComponent<SfxUnitLink>();
		Material linkMat = link.GetComponent<MeshRenderer>().material;
		Assert.InRange(link.transform.localScale.x, 1f, 2f);
		s.Frames(5);
		Assert.True(link.transform.localScale.x > 2f);
		Assert.True(linkMat.GetColor("_TintColor").a < 1f);
		s.Wait(0.2f);
		Assert.False(link.gameObject.activeSelf);

		// The "+n" label fades out and goes back to the pool.
		GameObject label = FN.CreateGameObject(gm.m_TransPointRoot, gm.m_TransPointItem, Vector3.zero, Vector3.zero);
		UILabel text = label.GetComponent<UILabel>();
		s.Wait(0.5f);
		Assert.InRange(text.alpha, 0.4f, 0.6f);
		s.Wait(0.6f);
		Assert.False(label.activeSelf);
		label = FN.CreateGameObject(gm.m_TransPointRoot, gm.m_TransPointItem, Vector3.zero, Vector3.zero);
		Assert.Equal(1f, label.GetComponent<UILabel>().alpha);

		// With m_remove the object is destroyed instead.
		var plain = new GameObject("Timed");
		plain.AddComponent<RemoveObjectTime>().m_remove = true;
		s.Wait(1.1f);
		Assert.True(plain == null);
	}

	[Fact]
	public void TheHandSwingsTheCameraFollowsAndTheBackgroundFillsTheScreen()
	{
		Scene s = Start();
		Transform hand = GameObject.Find("Hand").transform, handRoot = GameObject.Find("HandRoot").transform;
		s.Wait(0.5f);
		Assert.Equal(-125f, handRoot.localPosition.x);
		Assert.Equal(125f, hand.localPosition.magnitude, 2);
		Vector3 first = hand.localPosition;
		s.Wait(0.5f);
		Assert.NotEqual(first, hand.localPosition);
		s.Wait(1.5f);
		Assert.Equal(125f, handRoot.localPosition.x);
		Assert.Equal(-350f, handRoot.localPosition.y);

		UIWidget background = GameObject.Find("Background").GetComponent<UIWidget>();
		Assert.Equal(Screen.width + 4, background.width);
		Assert.Equal(Screen.height + 4, background.height);

		var cam = new GameObject("Follow").AddComponent<CamerManager>();
		cam.m_UnitTrans = Field.First(s.m_Game).transform;
		s.Frames(2);
		Assert.Equal(Field.First(s.m_Game).transform.position + new Vector3(0, 0, -10f), cam.transform.position);
	}
}
