// A stand-in for the Unity engine: scene objects, components and transforms, with only the members
// that the game, the start and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// No == operator is defined here, so a destroyed object still differs from null, unlike Unity,
	/// where a destroyed object compares equal to null.
	/// </summary>
	public class Object {

		public static T FindObjectOfType<T> () where T : Object {
			foreach (GameObject g in Engine.scene) {
				foreach (Component c in g.components) {
					if (c is T t) {
						return t;
					}
				}
			}
			return null;
		}

		public static GameObject Instantiate (GameObject original) {
			return Instantiate (original, original.transform.position, Quaternion.identity);
		}

		/// <summary>
		/// Copies the whole tree as Unity does: public and [SerializeField] fields only, references
		/// into the tree pointing at the copies; the copies wake at once.
		/// </summary>
		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
			Dictionary<object, object> copies = new Dictionary<object, object> ();
			GameObject copy = Copy (original, null, copies);
			foreach (KeyValuePair<object, object> pair in copies) {
				if (pair.Key is Component) {
					foreach (FieldInfo f in pair.Key.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
						if (f.IsPublic || f.IsDefined (typeof(SerializeField))) {
							object value = f.GetValue (pair.Key);
							// A field holding a list or other serializable class keeps the same
							// reference in the copy, unlike Unity, which clones such values when
							// it instantiates.
							f.SetValue (pair.Value, value != null && copies.TryGetValue (value, out object inside) ? inside : value);
						}
					}
				}
			}
			copy.name = original.name + "(Clone)";
			copy.transform.localPosition = position;
			foreach (MonoBehaviour b in copy.GetComponentsInChildren<MonoBehaviour> ()) {
				Engine.Awake (b);
			}
			return copy;
		}

		static GameObject Copy (GameObject original, Transform parent, Dictionary<object, object> copies) {
			GameObject copy = new GameObject (original.name);
			copies[original.transform] = copy.transform;
			copy.transform.SetParent (parent);
			for (int i = 1; i < original.components.Count; i++) {
				Component c = original.components[i];
				copies[c] = copy.Add ((Component)Activator.CreateInstance (c.GetType ()));
			}
			foreach (Transform child in original.transform) {
				Copy (child.gameObject, copy.transform, copies);
			}
			return copy;
		}

		public static void Destroy (GameObject obj, float t = 0f) {
			obj.dying |= t <= 0f;
			Engine.destroys.Add ((Time.time + t, obj));
		}

		public static void DestroyImmediate (GameObject obj) {
			Engine.Remove (obj);
		}

		/// <summary>
		/// The body is empty, unlike Unity, which moves the object into a scene kept across scene
		/// loads.
		/// </summary>
		public static void DontDestroyOnLoad (Object target) {
		}
	}

	public class GameObject : Object {

		public string name;
		internal List<Component> components = new List<Component> ();
		internal bool live = true, dying;

		public GameObject (string name) {
			this.name = name;
			Add (new Transform ());
			Engine.scene.Add (this);
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		internal Component Add (Component c) {
			c.gameObject = this;
			components.Add (c);
			return c;
		}

		/// <summary>
		/// For the host: the component joins without waking; the next frame wakes it.
		/// </summary>
		public T AddComponent<T> () where T : Component, new() {
			return (T)Add (new T ());
		}

		public Component GetComponent (Type type) {
			return components.Find (c => type.IsInstanceOfType (c));
		}

		public T GetComponent<T> () {
			return GetComponent (typeof(T)) is T t ? t : default;
		}

		public T GetComponentInChildren<T> () {
			T[] all = GetComponentsInChildren<T> ();
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T> () {
			List<T> found = new List<T> ();
			Collect (found);
			return found.ToArray ();
		}

		void Collect<T> (List<T> found) {
			foreach (Component c in components) {
				if (c is T t) {
					found.Add (t);
				}
			}
			foreach (Transform child in transform) {
				child.gameObject.Collect (found);
			}
		}
	}

	public class Component : Object {

		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public Component GetComponent (Type type) {
			return gameObject.GetComponent (type);
		}

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}

		public T GetComponentInChildren<T> () {
			return gameObject.GetComponentInChildren<T> ();
		}

		public T[] GetComponentsInChildren<T> () {
			return gameObject.GetComponentsInChildren<T> ();
		}
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {

		internal bool awake, started;

		public void Invoke (string methodName, float time) {
			Engine.invokes.Add ((Time.time + time, this, methodName));
		}
	}

	public class Transform : Component, IEnumerable {

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		Transform parentTransform;
		List<Transform> children = new List<Transform> ();

		Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale (parentTransform.lossyScale, localScale); }
		}

		public Vector3 position {
			// Only the parent's position and scale are composed here, with no rotation, which
			// Unity also applies.
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale (parentTransform.lossyScale, localPosition); }
			set { localPosition = parentTransform == null ? value : Vector3.Scale (value - parentTransform.position, Vector3.Inverse (parentTransform.lossyScale)); }
		}

		/// <summary>
		/// Keeps the world position and scale, as Unity does.
		/// </summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				if (value == parentTransform) {
					return;
				}
				Vector3 worldPosition = position;
				Vector3 worldScale = lossyScale;
				SetParent (value);
				position = worldPosition;
				localScale = value == null ? worldScale : Vector3.Scale (worldScale, Vector3.Inverse (value.lossyScale));
			}
		}

		internal void SetParent (Transform value) {
			parentTransform?.children.Remove (this);
			parentTransform = value;
			value?.children.Add (this);
		}

		public IEnumerator GetEnumerator () {
			return children.GetEnumerator ();
		}
	}

	public class RectTransform : Transform {
	}

	public class SpriteRenderer : Component {

		public Color color = Color.white;
		public int sortingOrder;
	}

	public class SerializeField : Attribute {
	}

	public class HeaderAttribute : Attribute {

		public HeaderAttribute (string header) {
		}
	}
}

namespace UnityEngine.UI {

	public class Text : Component {

		public Color color;
	}
}
