// A stand-in for the Unity engine: time, keys, resources and the frame loop that the host runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public enum KeyCode { None, W, A, S, D, R, UpArrow, DownArrow, LeftArrow, RightArrow }

	public static class Time {

		public const float deltaTime = 1f / 60;
		internal static float time;
	}

	public static class Input {

		internal static KeyCode down;

		public static bool GetKeyDown (KeyCode key) => key == down;
	}

	public static class Debug {

		public static void Log (object message) => Console.Error.WriteLine (message);
	}

	public static class Resources {

		static Dictionary<string, GameObject> assets = new Dictionary<string, GameObject> ();

		public static T Load<T> (string path) where T : Object {
			return assets.GetValueOrDefault (path) as T;
		}

		/// <summary>
		/// For the host: the prefab becomes an asset, out of the scene, never woken or updated.
		/// </summary>
		public static void Add (string path, GameObject prefab) {
			Engine.Remove (prefab);
			assets[path] = prefab;
		}

		internal static void Clear () => assets.Clear ();
	}

	/// <summary>
	/// The host's part of the engine: the scene and its frames.
	/// </summary>
	public static class Engine {

		internal static List<GameObject> scene = new List<GameObject> ();
		internal static List<(float due, MonoBehaviour target, string method)> invokes = new List<(float, MonoBehaviour, string)> ();
		internal static List<(float due, GameObject obj)> destroys = new List<(float, GameObject)> ();

		/// <summary>
		/// Begins from an empty scene: objects, assets, timers and time cleared.
		/// </summary>
		public static void Clear () {
			scene.Clear ();
			invokes.Clear ();
			destroys.Clear ();
			Resources.Clear ();
			Time.time = 0;
		}

		/// <summary>
		/// One frame with the key down: Awake and Start for those not yet woken or started, Update
		/// for all, then the Invokes and Destroys that are due.
		/// </summary>
		public static void Frame (KeyCode key = KeyCode.None) {
			Time.time += Time.deltaTime;
			Input.down = key;
			foreach (MonoBehaviour b in Behaviours ()) {
				Awake (b);
			}
			foreach (MonoBehaviour b in Behaviours ()) {
				if (!b.started && !b.gameObject.dying) {
					b.started = true;
					Call (b, "Start");
				}
			}
			foreach (MonoBehaviour b in Behaviours ()) {
				if (b.started && b.gameObject.live && !b.gameObject.dying) {
					Call (b, "Update");
				}
			}
			foreach (var due in invokes.FindAll (i => i.due <= Time.time)) {
				invokes.Remove (due);
				Call (due.target, due.method);
			}
			foreach (var due in destroys.FindAll (d => d.due <= Time.time)) {
				destroys.Remove (due);
				Remove (due.obj);
			}
			Input.down = KeyCode.None;
		}

		static List<MonoBehaviour> Behaviours () {
			List<MonoBehaviour> all = new List<MonoBehaviour> ();
			foreach (GameObject g in scene) {
				all.AddRange (g.components.OfType<MonoBehaviour> ());
			}
			return all;
		}

		internal static void Awake (MonoBehaviour b) {
			if (!b.awake) {
				b.awake = true;
				Call (b, "Awake");
			}
		}

		static void Call (MonoBehaviour b, string method) {
			MethodInfo m = b.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			try {
				m?.Invoke (b, null);
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine (e.InnerException);
			}
		}

		/// <summary>
		/// The object leaves its parent, and it and its children leave the scene.
		/// </summary>
		internal static void Remove (GameObject obj) {
			obj.transform.SetParent (null);
			foreach (Transform t in obj.GetComponentsInChildren<Transform> ()) {
				t.gameObject.live = false;
				scene.Remove (t.gameObject);
			}
		}
	}
}
