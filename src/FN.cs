/*
 * Gathers static helpers shared by the game: a pool of instantiated objects, a millisecond tick
 * clock, angle and direction math, HSL colour conversion, struct marshalling, fixed-size byte
 * strings and PlayerPrefs values stored encrypted. The pool runs through CreateGameObject, which
 * asks FindObjectList for a pooled copy of a source object or a new instance and records it as
 * live. DestroyObject moves a live instance back into the pool keyed by its source.
 * ObjectListClear destroys both live and pooled instances and is called by MoveScene before a
 * scene loads, so no entry points at an object of the old scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using Object = UnityEngine.Object;

public class FN : MonoBehaviour
{    
	public static float PI_2 = Mathf.PI * 2f;
    public static float PI_0_5 = Mathf.PI / 2f;
    public static int MAX_USER = 300;
	public static int LAYER_UNIT_1 = LayerMask.NameToLayer("Unit_1");
	public static int LAYER_UNIT_2 = LayerMask.NameToLayer("Unit_2");
	public static int LAYER_UNIT_3 = LayerMask.NameToLayer("Unit_3");
	public static int LAYER_UNIT_4 = LayerMask.NameToLayer("Unit_4");
	public static int LAYER_UNIT_5 = LayerMask.NameToLayer("Unit_5");
	public static int LAYER_ITEM_0 = LayerMask.NameToLayer("Itme_1");
	/// <summary>
	/// Computed once, when FN is first used, from the screen width then; with a 640-pixel-wide
	/// screen it is 2.
	/// </summary>
	public static float SCENE_SCALE = 1280f / Screen.width;

	public static TimeSpan WebSererDeff;
    /// <summary>
    /// One pooled instance: key is the source object it was cloned from and is the pool bucket it
    /// returns to, Active is the ResourcesActive added to it, and Trans caches its transform.
    /// </summary>
    public class GameObjectList
    {
		public Object key;
        public GameObject Object;
        public ResourcesActive Active;
        public Transform Trans;
    }

	/// <summary>
	/// Live instances handed out by the pool, keyed by the instance itself.
	/// </summary>
	private static Dictionary<GameObject, GameObjectList> m_ObjectList = new Dictionary<GameObject, GameObjectList>();
	/// <summary>
	/// Inactive instances waiting for reuse, grouped by the source object they were cloned from.
	/// </summary>
	private static Dictionary<Object, List<GameObjectList>> m_DeleteObjectList = new Dictionary<Object, List<GameObjectList>>();

	public static uint CurrentTick = 0;
    public static long ServerDefTick = 0;
    /// <summary>
    /// CurrentTick only advances when UpdateTime is called; ServerDefTick is the offset added to
    /// it.
    /// </summary>
    public static long ServerTick { get { return CurrentTick + ServerDefTick; } }
    public static float ServerTime { get { return (CurrentTick + ServerDefTick) / 1000f; } }

    public static int CHUNKCOUNT_XY = 4;
    public static int CHUNKSIZE_XY = 32;
    public static float ScreenRatio = 1280f / Screen.height;
    public static string DataPath = Application.persistentDataPath;
    public static string MAP_NAME = "/Asset/Map/MapData01.map";
    public static string MAP_MINERAL_NAME = "/Asset/Map/MapData01.txt";
    internal static ushort MONSTER_MOB;

    public static DateTime WebServerTime()
    {
        return DateTime.Now + WebSererDeff;        
    }
    public static void UpdateTime()
    {
        // Milliseconds since start, rounded up: Time.time 1.2345 gives 1234.5, stored as 1235.
        CurrentTick = (uint)Mathf.CeilToInt(Time.time * 1000f);
    }
    public static void GetAccount()
    {
        
    }

    private static float HueToRGB(float f1, float f2, float hue)
    {
        // Wraps the hue once into the 0 to 1 range, so hue - 1/3 from HSLToRGB, at its lowest
        // -1/3, becomes 2/3.
        if (hue < 0.0)
            hue += 1.0f;
        else if (hue > 1.0)
            hue -= 1.0f;
        float res;
        if ((6.0 * hue) < 1.0)
            res = f1 + (f2 - f1) * 6.0f * hue;
        else if ((2.0 * hue) < 1.0)
            res = f2;
        else if ((3.0 * hue) < 2.0)
            res = f1 + (f2 - f1) * ((2.0f / 3.0f) - hue) * 6.0f;
        else
            res = f1;
        return res;
    }
    /// <summary>
    /// hsl holds hue, saturation and lightness in x, y and z, each from 0 to 1, and the result
    /// holds red, green and blue in the same range. Example (0, 1, 0.5): q = 1, p = 0, red uses hue
    /// 1/3 and gives 1, green uses hue 0 and gives 0, blue uses hue 2/3 and gives 0, so pure red.
    /// </summary>
    public static Vector3 HSLToRGB(Vector3 hsl)
    {
        Vector3 rgb = Vector3.zero;
        // With no saturation every channel equals the lightness, a grey.
        if (hsl.y == 0)
            rgb = new Vector3(hsl.z, hsl.z, hsl.z); // Luminance
        else
        {
            float q;
            if (hsl.z < 0.5)
                q = hsl.z * (1 + hsl.y);
            else
                q = hsl.z + hsl.y - hsl.y * hsl.z;
            float p = 2 * hsl.z - q;
            rgb.x = HueToRGB(p, q, hsl.x + (1.0f / 3.0f));
            rgb.y = HueToRGB(p, q, hsl.x);
            rgb.z = HueToRGB(p, q, hsl.x - (1.0f / 3.0f));
        }
        return rgb;
    }
    /// <summary>
    /// Yaw only, from the XZ direction: atan2 gives 0 for a target along +X, and the 90-degree
    /// offset turns that into -90 on Y.
    /// </summary>
    public static Vector3 GetViewAngle360(Vector3 src, Vector3 dest)
    {
        Vector3 v = (dest - src);
        float angle = Mathf.Atan2(v.z, v.x) / Mathf.PI * 180f;
        return new Vector3(0, angle - 90, 0);
    }
    public static Vector3 GetViewMissileAngle360(Vector3 src, Vector3 dest)
    {
        Vector3 v = (dest - src);
        float angle = Mathf.Atan2(v.z, v.x) / Mathf.PI * 180f;
        // The pitch comes from the height against the full length of v, and the yaw is offset by
        // +90 rather than the -90 used above.
        float angle2 = Mathf.Atan2(v.y, v.magnitude) / Mathf.PI * 180f;
        return new Vector3(angle2, angle + 90, 0);
    }
    public static float GetViewAngle360(Vector2 src, Vector2 dest)
    {
        Vector2 v = (dest - src);
        float angle = Mathf.Atan2(v.y, v.x) / Mathf.PI * 180f;
        return angle;
    }
    public static Vector3 GetViewMissileAngle(Vector3 src, Vector3 dest)
    {
        Vector3 v = (dest - src);
        // Unlike the methods above, these angles are radians divided by PI, so they run from -1 to
        // 1 instead of degrees.
        float angle = Mathf.Atan2(v.z, v.x) / Mathf.PI;
        float angle2 = Mathf.Atan2(v.y, v.magnitude) / Mathf.PI;
        return new Vector3(angle2, angle, 0);
    }
    public static Vector3 GetAngle360ToDiraion(Vector3 src, Vector3 dest)
    {
        Vector3 v = (dest - src);
        float angle = Mathf.Atan2(v.z, v.x) / Mathf.PI * 180f;
        return new Vector3(0, angle, 0);
    }
    /// <summary>
    /// Takes radians and returns a unit direction in the XY plane.
    /// </summary>
    public static Vector3 GetAngle360ToDiraion(float angle)
    {
        Vector3 dir;
        dir.y = Mathf.Sin(angle);
        dir.x = Mathf.Cos(angle);
        dir.z = 0;
        return dir;
    }
    /// <summary>
    /// Takes degrees and returns a direction in the XZ plane scaled by len: 90 degrees with len 2
    /// gives about (0, 0, 2).
    /// </summary>
    public static Vector3 GetAngle360ToDiraion(float angle, float len)
    {
        angle =  angle / 180f * Mathf.PI;
        Vector3 dir;
        dir.y = 0f;
        dir.x = Mathf.Cos(angle);
        dir.z = Mathf.Sin(angle);
        return dir * len;
    }
    public static void MoveScene(string scene)
    {
        // Clearing first destroys pooled and live instances so no entry outlives the scene being
        // left.
        ObjectListClear();
        Application.LoadLevel(scene);
    }

    public static void ObjectListClear()
    {
        foreach (KeyValuePair<GameObject, GameObjectList> values in m_ObjectList)
        {
            if (values.Value.Object == null)
                continue;
            
            GameObject.Destroy(values.Value.Object );
        }
        m_ObjectList.Clear();

        foreach (KeyValuePair<Object, List<GameObjectList>> res in m_DeleteObjectList)
        {
            List<GameObjectList> listvalues = res.Value;
            for (int i = 0; i < listvalues.Count; i++)
            {
                if (listvalues[i].Object == null)
                    continue;

                GameObject.Destroy(listvalues[i].Object);
            }
            listvalues.Clear();
        }
        m_DeleteObjectList.Clear();
    }

    private static GameObject FindObjectList(Object obj, Vector3 pos, bool bDontDestroy)
    {        
        if (m_DeleteObjectList.ContainsKey(obj))
        {
            List<GameObjectList> ObjList = m_DeleteObjectList[obj];
            // Pooled entries whose transform is gone are dropped one by one until a usable one
            // turns up or the list runs empty.
            if (ObjList.Count > 0)
            {
                while (ObjList.Count > 0)
                {
                    GameObjectList tar = ObjList[0];
                    tar.Active.IsActive = true;
                    if (tar.Trans == null)
                    {
                        ObjList.Remove(ObjList[0]);
                    }
                    else
                    {
                        // A pooled instance has no parent, so localPosition here is its world
                        // position.
                        tar.Trans.localPosition = pos;
                        ObjList.Remove(tar);
                        m_ObjectList.Add(tar.Object, tar);
                        return tar.Object;
                    }
                }
            }
        }

        GameObjectList tar2 = new GameObjectList();

        tar2.Object = Object.Instantiate(obj, pos, Quaternion.identity) as GameObject;
        tar2.key = obj;
        tar2.Trans = tar2.Object.transform;
        // Objects made with bDontDestroy get no ResourcesActive and are not recorded, so
        // DestroyObject later destroys them outright instead of pooling them.
        if (!bDontDestroy)
        {
            tar2.Active = tar2.Object.AddComponent<ResourcesActive>();
            tar2.Active.IsActive = true;
            m_ObjectList.Add(tar2.Object, tar2);
        }
        return tar2.Object;
    }
    public static void DestroyObject(GameObject gameobject, bool child = false)
    {
        if (gameobject == null)
            return;

        // Only the direct children are handed to the pool; each is called without child, so
        // grandchildren stay attached to their own parent.
        if (child == true)
        {
            // Each child goes back into the pool and is unparented, leaving this transform's child
            // list, so the loop counts down.
            for (int i = gameobject.transform.childCount - 1; i >= 0; --i)
            {
                Transform childtrans = gameobject.transform.GetChild(i);
                DestroyObject(childtrans.gameObject);
            }
        }

        // Only recorded instances are pooled: the object is switched off, unparented and filed
        // under its source object; any other object falls through to Destroy.
        if (m_ObjectList.ContainsKey(gameobject))
        {
            GameObjectList tar = m_ObjectList[gameobject];
            if (tar.Object == gameobject)
            {
                tar.Active.IsActive = false;
                tar.Trans.parent = null;
                gameobject.SetActive(false);
                if (!m_DeleteObjectList.ContainsKey(tar.key))
                {
                    m_DeleteObjectList[tar.key] = new List<GameObjectList>();                    
                } 
                m_DeleteObjectList[tar.key].Add(tar);
                m_ObjectList.Remove(gameobject);
                return;
            }
        }
        Destroy(gameobject);
    }
    public static GameObject CreateGameObject(Transform _Root, Object obj, Vector3 pos,Vector3 _Angle, bool bDontDestroy = false)
    {
        GameObject resobj = null;
        Transform trans = null;
        if (_Root != null)
        {
            // The instance is made at the origin and parented before pos is applied, so pos is
            // relative to _Root.
            resobj = FindObjectList(obj, Vector3.zero, bDontDestroy);
            trans = resobj.transform;
            trans.parent = _Root;
            trans.localPosition = pos;
            resobj.SetActive(true);
        }
        else
        {
            resobj = FindObjectList(obj, pos, bDontDestroy);
            trans = resobj.transform;
            resobj.SetActive(true);
        }
        // Scale and rotation are reset on every call because a reused instance keeps the values of
        // its last use.
        trans.localScale = Vector3.one;
        trans.localEulerAngles = _Angle;

        return resobj;
    }

    public static void Log(object message)
    {
        Debug.LogWarning(DateTime.Now.ToString("HH:mm:ss:") + message);
    }
    public static void CopyTransform(Transform src, Transform dest)
    {
        if (src != null && dest != null)
        {
            dest.localPosition = src.localPosition;
            dest.localRotation = src.localRotation;
            dest.localScale = src.localScale;
        }
    }
    
    // 구조체 선언
    public static void NewStruct<T>(ref T st)
    {
        // T must be marshallable; the struct is rebuilt from a zero-filled buffer of its
        // marshalled size, so every marshalled field starts at zero.
        int size = Marshal.SizeOf(typeof(T));
        
        byte[] NewBuff = new byte[size];
        IntPtr NewBuffer = Marshal.AllocHGlobal(size);
        Marshal.Copy(NewBuff, 0, NewBuffer, size);
        st = (T)Marshal.PtrToStructure(NewBuffer, typeof(T));        
        Marshal.FreeHGlobal(NewBuffer);        
        NewBuff = null;
    }

    public static void CopyStruct<T>(ref T st, ref T value)
    {
        int size = Marshal.SizeOf(typeof(T));        
        IntPtr NewBuffer = Marshal.AllocHGlobal(size);
        // value is written to unmanaged memory and read back into st, so st gets only what the
        // marshaller carries across.
        Marshal.StructureToPtr(value, NewBuffer, false);
        st = (T)Marshal.PtrToStructure(NewBuffer, typeof(T));                
        Marshal.FreeHGlobal(NewBuffer);        
    }

    /// <summary>
    /// Scales by 100 and truncates toward zero: 1.239 becomes 123, returned as a float.
    /// </summary>
    public static Vector3 ChangeShortFloat(Vector3 value)
    {
        short x = (short)(value.x * 100f);
        short y = (short)(value.y * 100f);
        short z = (short)(value.z * 100f);
        return new Vector3(x, y, z);
    }
    public static void CopyStringByteData(ref byte[] data, string str)
    {
        byte[] strByte = System.Text.Encoding.UTF8.GetBytes(str);

        int strlen = strByte.Length;
        // At most data.Length - 1 bytes are copied and the rest zeroed, so the buffer always ends
        // in a zero: a 4-byte buffer with hello holds h, e, l, 0.
        if (strlen >= data.Length)
        {
            strlen = data.Length - 1;
        }

        for (int i = 0; i < strlen; ++i)
        {
            data[i] = strByte[i];
        }
        for (int i = strlen; i < data.Length; ++i)
        {
            data[i] = 0;
        }
    }

    public static string GetString(string _key)
    {
        //--------------------------
        // Base64Encoding Key를 얻어온다
        //--------------------------
        MD5 ProviderMD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        // The 16-byte MD5 digest of the device identifier is the TripleDES key, so a stored value
        // decrypts only where SystemInfo.deviceUniqueIdentifier gives the same string.
        byte[] btBase64EncodingKey = ProviderMD5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));

        //--------------------------
        // Hashing된 Key를 얻는다.
        //--------------------------
        MD5 md5_key = System.Security.Cryptography.MD5.Create();
        byte[] md5hash_key = md5_key.ComputeHash(System.Text.Encoding.UTF8.GetBytes(_key));
		// The MD5 digest of _key, read as UTF-8 text, is the PlayerPrefs key; SetString derives it
		// the same way, so the two must stay in step.
		string hashKey = System.Text.Encoding.UTF8.GetString(md5hash_key);
        
        //--------------------------
        // Encoding 된 데이터를 얻는다.
        //--------------------------
        string encodingData = PlayerPrefs.GetString(hashKey);

        //--------------------------
        // 저장된 데이터가 없다면 빈 문자열을 리턴한다.
        //--------------------------
        if (encodingData.Equals(string.Empty))
        {
            return string.Empty;
        }

        byte[] btEncodingData = System.Convert.FromBase64String(encodingData);
        //--------------------------
        // Decoding 한다
        //--------------------------
        TripleDES pTripleDES = new TripleDESCryptoServiceProvider();

        pTripleDES.Key = btBase64EncodingKey;
        pTripleDES.Mode = CipherMode.ECB;
        ICryptoTransform pTransform = pTripleDES.CreateDecryptor();

        // The stored text is Base64 of the TripleDES ciphertext in ECB mode, as SetString writes
        // it.
        byte[] btTargetData = pTransform.TransformFinalBlock(btEncodingData, 0, btEncodingData.Length);

        string strDecodingData = System.Text.Encoding.UTF8.GetString(btTargetData);
          
        return strDecodingData;
    }

    public static void SetString(string _key, string _value)
    {
        //--------------------------
        // 디버깅
        //--------------------------
        Debug.Log("SetString hashKey: " + _key);

        //--------------------------
        // Base64Encoding Key를 얻어온다
        //--------------------------
        MD5 ProviderMD5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] btBase64EncodingKey = ProviderMD5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));

        //--------------------------
        // Hashing된 Key를 얻는다.
        //--------------------------
        MD5 md5_key = System.Security.Cryptography.MD5.Create();
        byte[] md5hash_key = md5_key.ComputeHash(System.Text.Encoding.UTF8.GetBytes(_key));
		string hashKey = System.Text.Encoding.UTF8.GetString(md5hash_key);
        
        //--------------------------
        // Encoding 한다.
        //--------------------------
        byte[] btTargetData = System.Text.Encoding.UTF8.GetBytes(_value);

        TripleDES pTripleDES = new TripleDESCryptoServiceProvider();

        pTripleDES.Key = btBase64EncodingKey;
        pTripleDES.Mode = CipherMode.ECB;
        ICryptoTransform pTransform = pTripleDES.CreateEncryptor();

        byte[] CyEncodingData = pTransform.TransformFinalBlock(btTargetData, 0, btTargetData.Length);
        // Base64 turns the ciphertext bytes into text PlayerPrefs can store.
        string encodingData = System.Convert.ToBase64String(CyEncodingData);

        //--------------------------
        // Prefs에 기록한다.
        //--------------------------
        PlayerPrefs.SetString(hashKey, encodingData);
    }

    /// <summary>
    /// Cuts sVal so its weighted length stays within iByteLength, counting each character as its
    /// UTF-8 byte count but at most 2. Example "ab가나" with limit 5: a 1, b 2, 가 4, 나 6 exceeds 5,
    /// so the result is "ab가". An empty sVal returns an empty string.
    /// </summary>
    public static string StringCut(string sVal, int iByteLength)
    {
        string tmpStr = string.Empty;
        string lastStr = string.Empty;
        int tmpValueLen = 0;

        for (int i = 0; i < sVal.Length; i++)
        {
            string oneChar = sVal.Substring(i, 1);
            tmpStr += oneChar;
            tmpValueLen += Mathf.Min(System.Text.Encoding.UTF8.GetByteCount(oneChar), 2);
            if (tmpValueLen > iByteLength)
            {
                lastStr = tmpStr.Substring(0, tmpStr.Length - 1);
                break;
            }
            lastStr = tmpStr;
        }
        return lastStr;
    }

	/// <summary>
	/// 회전후 이동좌표
	/// </summary>
	/// <returns>The direction position.</returns>
	/// <param name="angle">Angle.</param>
	/// <param name="src">Source.</param>
	/// <param name="dest">Destination.</param>
	public static Vector3 MoveDirectionPos(float angle, Vector3 src, Vector3 dest)
	{
		// Rotates dest about src in the XZ plane by angle degrees; the result keeps src.y.
		// Example: angle 90, src at the origin, dest (1, 0, 0) gives about (0, 0, 1).
		angle = angle / 180f * Mathf.PI;

		Vector3 vec = Vector3.zero;
		float x = dest.x - src.x;
		float z = dest.z - src.z;
		vec.x = x * Mathf.Cos (angle) - z * Mathf.Sin (angle);
		vec.z = x * Mathf.Sin (angle) + z * Mathf.Cos (angle);
		vec = vec + src;
		return vec;
	}

    public static bool IsVaildString(string letter)
    {
        Regex _regex = new Regex("[a-zA-Z0-9가-힣]");
        // IsMatch needs just one Latin letter, digit or Hangul syllable anywhere: "!!a" passes,
        // "!!" and an empty string fail.
        if (!_regex.IsMatch(letter))
            return false;
            
        return true;
    }

    public static bool InternetCheck
    {
        get
        {
            // Reports only Unity's reachability state; any state other than NotReachable counts as
            // connected.
            if (NetworkReachability.NotReachable == Application.internetReachability)
                return false;
            else
                return true;
        }
    }
}
