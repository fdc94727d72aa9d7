// Stand-in for the host that runs Unity's engine (not Unity API): it runs frames, hands in the
// pointer, tells what is on screen and clears the scene.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Host {
		internal static List<GameObject> objects = new List<GameObject>();
		private static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();

		// Every line the engine, the speaker and the game network write, also sent to Output.
		public static List<string> Lines = new List<string>();
		public static TextWriter Output = Console.Out;

		public static List<GUIDraw> Draws { get { return GUI.draws; } }

		internal static void Write(string line) {
			Lines.Add(line);
			if (Output != null) Output.WriteLine(line);
		}

		internal static void Schedule(Object o, float time) { destroys.Add(new KeyValuePair<Object, float>(o, time)); }

		// The mouse at a screen point (pixels from the bottom left), held or not, from the next frame.
		public static void Pointer(float x, float y, bool held) {
			Input.nextMouse = new Vector3(x, y, 0f);
			Input.nextHeld = held;
		}

		// The touches of the next frame only.
		public static void Touches(params Touch[] touches) { Input.nextTouches = touches; }

		// One frame in Unity's order: Start, physics, Update, OnGUI, then the destroys that are due.
		public static void Frame(float seconds) {
			Input.Advance();
			Time.frameTime = seconds;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Behaviours()) {
				if (!b.started && Live(b)) {
					b.started = true;
					b.Call("Start");
				}
			}
			foreach (GameObject go in objects.ToArray()) {
				if (!go.active) continue;
				Rigidbody body = go.rigidbody;
				if (body != null) body.Step(Time.deltaTime);
				ParticleAnimator animator = go.GetComponent<ParticleAnimator>();
				if (animator != null) animator.Step(Time.deltaTime);
			}
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.started && Live(b)) b.Call("Update");
			}
			GUI.draws.Clear();
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.started && Live(b)) b.Call("OnGUI");
			}
			foreach (var pending in destroys.ToArray()) {
				if (pending.Value <= Time.time) {
					destroys.Remove(pending);
					DestroyNow(pending.Key);
				}
			}
		}

		private static List<MonoBehaviour> Behaviours() {
			var found = new List<MonoBehaviour>();
			foreach (GameObject go in objects) {
				foreach (Component c in go.components) {
					if (c is MonoBehaviour) found.Add((MonoBehaviour)c);
				}
			}
			return found;
		}

		private static bool Live(MonoBehaviour b) { return b && b.gameObject.active && b.enabled; }

		private static void DestroyNow(Object o) {
			if (!o) return;
			GameObject go = o as GameObject;
			Component c = o as Component;
			if (go != null) {
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				DestroyTree(go);
			} else if (c != null) {
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			} else {
				o.destroyed = true;
			}
		}

		private static void DestroyTree(GameObject go) {
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform.children) DestroyTree(child.gameObject);
		}

		// What is on screen, in pixels from the top left: the GUI draws of the last frame, the
		// GUIText texts and the objects whose renderer is on, where the main camera sees them.
		public static List<string> Describe() {
			var lines = new List<string>();
			foreach (GUIDraw d in GUI.draws) {
				lines.Add("gui " + d.texture.name + " at " + d.screen.x + "," + d.screen.y + " size " + d.screen.width + "x" + d.screen.height + " from " + d.sourceX + "," + d.sourceY);
			}
			Camera camera = Camera.main;
			foreach (GameObject go in objects) {
				if (!go.active) continue;
				GUIText text = go.GetComponent<GUIText>();
				if (text != null && text.enabled) lines.Add("text " + go.name + ": " + text.text);
				Renderer renderer = go.GetComponent<Renderer>();
				if (camera == null || renderer == null || !renderer.enabled) continue;
				Vector3 p = camera.WorldToScreenPoint(go.transform.position);
				if (p.z > 0f && p.x >= 0f && p.x < Screen.width && p.y >= 0f && p.y < Screen.height) {
					lines.Add("object " + go.name + " at " + (int)p.x + "," + (int)(Screen.height - p.y));
				}
			}
			return lines;
		}

		// Removes every object and resets the engine's state and the game network, for a new scene;
		// PlayerPrefs stay, as they do in Unity.
		public static void Clear() {
			foreach (GameObject go in objects.ToArray()) DestroyTree(go);
			destroys.Clear();
			GUI.draws.Clear();
			Lines.Clear();
			Time.time = 0f;
			Time.timeScale = 1f;
			Input.nextHeld = false;
			Input.nextTouches = new Touch[0];
			Input.Advance();
			Input.Advance();
			Random.seed = 0;
			Application.platform = RuntimePlatform.LinuxPlayer;
			Screen.width = 1024;
			Screen.height = 768;
			OpenFeint.Clear();
		}
	}
}
