// Stand-in for NGUI (the UI plug-in, outside code): a small working replacement holding only what the
// game calls. Widgets keep their text, alpha, size and texture; TweenRotation really tweens; UICamera
// turns the finger into OnPress / OnDragStart / OnDrag / OnClick messages on the object under it;
// Localization really parses its CSV.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	public float alpha = 1f;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIProgressBar : MonoBehaviour
{
	public float value = 1f;
}

public class UIRoot : MonoBehaviour { }

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public string callWhenFinished;
	float m_Factor;

	public void ResetToBeginning()
	{
		m_Factor = 0f;
		Sample(0f);
	}

	protected abstract void Sample(float value);

	void Update()
	{
		// Tweens run on unscaled time, as NGUI's do by default, so they move while the game is paused.
		m_Factor = duration > 0f ? Mathf.Clamp01(m_Factor + Time.unscaledDeltaTime / duration) : 1f;
		Sample(animationCurve.Evaluate(m_Factor));
		if (m_Factor >= 1f) enabled = false;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float value)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, value));
	}
}

/// <summary>Put on the UI camera. Finds what is under the finger with a 2D ray and sends it NGUI's
/// messages.</summary>
public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
	public static GameObject mRayHitObject;

	GameObject m_Pressed;
	bool m_Dragging;
	Vector2 m_LastPos;

	void Awake()
	{
		currentCamera = GetComponent<Camera>();
	}

	void Update()
	{
		currentCamera = GetComponent<Camera>();
		Vector2 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit2D hit = Physics2D.GetRayIntersection(currentCamera.ScreenPointToRay(pos), Mathf.Infinity);
			mRayHitObject = hit.collider != null ? hit.collider.gameObject : null;
			m_Pressed = mRayHitObject;
			m_Dragging = false;
			m_LastPos = pos;
			Notify(m_Pressed, "OnPress", true);
		}
		else if (Input.GetMouseButton(0) && m_Pressed != null && pos != m_LastPos)
		{
			if (!m_Dragging)
			{
				m_Dragging = true;
				Notify(m_Pressed, "OnDragStart", null);
			}
			Notify(m_Pressed, "OnDrag", pos - m_LastPos);
			m_LastPos = pos;
		}

		if (Input.GetMouseButtonUp(0) && m_Pressed != null)
		{
			GameObject pressed = m_Pressed;
			m_Pressed = null;
			Notify(pressed, "OnPress", false);
			if (!m_Dragging) Notify(pressed, "OnClick", null);
		}
	}

	static void Notify(GameObject go, string message, object value)
	{
		if (go != null) go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
	}
}

public static class NGUITools
{
	/// <summary>The first active camera that draws the layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera c in Camera.allCameras)
			if ((c.cullingMask & (1 << layer)) != 0) return c;
		return null;
	}
}

/// <summary>Rows of KEY,Language1,Language2...; the first language is the current one.</summary>
public static class Localization
{
	public static Dictionary<string, string[]> dictionary = new Dictionary<string, string[]>();

	public static bool LoadCSV(TextAsset asset, bool merge = false)
	{
		if (asset == null) return false;
		List<List<string>> rows = Parse(asset.text);
		if (rows.Count == 0 || rows[0].Count < 2 || rows[0][0] != "KEY") return false;
		if (!merge) dictionary = new Dictionary<string, string[]>();
		for (int i = 1; i < rows.Count; i++)
		{
			if (rows[i].Count < 2 || rows[i][0] == string.Empty) continue;
			dictionary[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1).ToArray();
		}
		return true;
	}

	// Cells may be quoted; a quoted cell keeps commas, line breaks and doubled quotes.
	static List<List<string>> Parse(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var cell = new System.Text.StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
				else if (ch == '"') quoted = false;
				else cell.Append(ch);
			}
			else if (ch == '"') quoted = true;
			else if (ch == ',') { row.Add(cell.ToString()); cell.Clear(); }
			else if (ch == '\n' || ch == '\r')
			{
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				row.Add(cell.ToString());
				cell.Clear();
				rows.Add(row);
				row = new List<string>();
			}
			else cell.Append(ch);
		}
		if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
		return rows;
	}
}
