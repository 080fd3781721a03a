// Stand-in for the Unity engine (UnityEngine.dll), which cannot run here: not the engine, a plain
// replacement that lets the project's scripts run. This file holds the object model: Object with
// Unity's "destroyed equals null", GameObject, Component, Behaviour, MonoBehaviour, Transform,
// Instantiate (a clone whose references into the source hierarchy point into the clone) and
// coroutines. Host.cs drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int s_NextID = 1;
		readonly int m_InstanceID = s_NextID++;
		internal bool m_Destroyed;
		string m_Name = string.Empty;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public int GetInstanceID() { return m_InstanceID; }

		public static bool operator ==(Object a, Object b)
		{
			bool anull = (object)a == null || a.m_Destroyed;
			bool bnull = (object)b == null || b.m_Destroyed;
			if ((object)a == null || (object)b == null) return anull && bnull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && m_Destroyed); }
		public override int GetHashCode() { return m_InstanceID; }
		public override string ToString() { return name; }

		/// <summary>
		/// Only a GameObject or Component is cloned here, and any other Object or a null original
		/// gives null; Unity also clones other Object types and throws ArgumentException for a null
		/// original.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object res = Clone(original, null);
			Transform t = res is GameObject g ? g.transform : (res as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return res;
		}

		public static void Destroy(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go) Host.DestroyGameObject(go);
			else if (obj is Component c) Host.DestroyComponent(c);
			else obj.m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		static Object Clone(Object original, Transform parent)
		{
			GameObject srcgo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcgo == null || original == null) return null;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(srcgo, map, pairs);
			root.name = srcgo.name + "(Clone)";
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			if (root.activeInHierarchy) Host.Activate(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name, src.m_ActiveSelf);
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyLocal(src.transform);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				Component copy = go.Attach(c.GetType());
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject cc = CloneTree(child.gameObject, map, pairs);
				cc.transform.Attach(go.transform);
			}
			return go;
		}

		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		// Copies what Unity serializes: public or [SerializeField] fields of serializable types.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			List<FieldInfo> fields;
			if (!s_Fields.TryGetValue(src.GetType(), out fields))
			{
				fields = new List<FieldInfo>();
				for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
							fields.Add(f);
				s_Fields[src.GetType()] = fields;
			}
			foreach (FieldInfo f in fields) f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (value is Array a)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList l && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object e in l) copy.Add(Remap(e, map));
				return copy;
			}
			// A value of a [Serializable] class is returned as is, so the clone shares that
			// instance with the source, whereas Unity's Instantiate gives the clone its own copy.
			return value;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroy;
		readonly Transform m_Transform;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool active)
		{
			this.name = name;
			m_ActiveSelf = active;
			m_Transform = (Transform)Attach(typeof(Transform));
			Host.s_Objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
			{
				if (was) Host.Deactivate(this);
				else Host.Activate(this);
			}
		}

		internal Component Attach(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour mb) Host.s_Behaviours.Add(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = Attach(type);
			if (c is MonoBehaviour mb && activeInHierarchy) Host.Wake(mb);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
				if (c is T t && !c.m_Destroyed) list.Add(t);
			foreach (Transform child in m_Transform.m_Children) child.gameObject.Collect(list, includeInactive);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			if (activeInHierarchy)
				foreach (Component c in m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed)
						found |= Host.Call(mb, methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.s_Objects)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && mb.m_Awoken && gameObject.activeInHierarchy)
				{
					if (value) Host.Enable(mb);
					else Host.Disable(mb);
				}
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_OnEnabled, m_Started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because " + name + " is inactive");
				return null;
			}
			return Host.StartCoroutine(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_Stopped = true; }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal bool m_Stopped, m_Done, m_WaitEnd;
		internal int m_ReadyFrame;
		internal float m_ReadyTime;
		internal Coroutine m_WaitFor;
	}

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		/// <summary>
		/// One combined scale and rotation stand in for Unity's full matrix chain, so results match
		/// Unity only while no ancestor mixes rotation with non-uniform scale.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
		public int childCount { get { return m_Children.Count; } }
		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return m_Children[index]; }

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (m_Parent == newParent) return;
			bool was = gameObject.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			Attach(newParent);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
				m_LocalScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
			}
			bool now = gameObject.activeInHierarchy;
			if (was && !now) Host.Deactivate(gameObject);
			else if (!was && now) Host.Activate(gameObject);
		}

		internal void Attach(Transform newParent)
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = newParent;
			if (newParent != null) newParent.m_Children.Add(this);
		}

		internal void CopyLocal(Transform src)
		{
			m_LocalPosition = src.m_LocalPosition;
			m_LocalRotation = src.m_LocalRotation;
			m_LocalScale = src.m_LocalScale;
		}
	}
}
