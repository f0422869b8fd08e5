// Stand-in for Unity (not the real engine): scenes, Resources and asset bundles give what the data folder holds.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		TextAsset(byte[] bytes) { this.bytes = bytes; text = System.Text.Encoding.UTF8.GetString(bytes); }
		public string text { get; }
		public byte[] bytes { get; }
		// A text asset from the file at path (relative to the data folder, the current directory) with the
		// extension Unity gives text assets (.txt, .bytes, ...), or null when there is none.
		internal static TextAsset FromFile(string path)
		{
			foreach (string ext in new[] { "", ".txt", ".bytes", ".xml", ".json", ".csv", ".html" })
				if (File.Exists(path + ext)) return new TextAsset(File.ReadAllBytes(path + ext)) { name = Path.GetFileNameWithoutExtension(path) };
			return null;
		}
		// What the data folder holds for a path: a text asset from its file when one is asked for,
		// else a blank object of the asked type (art is not shipped); null for a missing text asset, as in Unity.
		internal static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(TextAsset)) && FromFile(path) is TextAsset t) return t;
			if (type == typeof(TextAsset) || type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			string name = Path.GetFileNameWithoutExtension(path);
			// A blank model: a renderer with its material and an animator without clips, as a model prefab has.
			if (type == typeof(GameObject))
			{
				GameObject g = new GameObject(name, SceneManagement.Scene.Assets);
				g.AddComponent<MeshRenderer>().sharedMaterial = new Material() { name = name };
				g.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
				if (File.Exists(path + ".prefab")) Prefab.Fill(g, File.ReadAllText(path + ".prefab"));
				return g;
			}
			if (typeof(Component).IsAssignableFrom(type)) return null;
			Object o = type == typeof(Texture2D) ? new Texture2D(1, 1) : type == typeof(AnimationClip) ? new AnimationClip() : type == typeof(Material) ? new Material() : (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
	}

	// No sound plays: a clip holds only its length in seconds.
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		// From the Resources folder of the data folder; the same object on each load, as Unity.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!loaded.TryGetValue((path, systemTypeInstance), out Object o) || o == null)
				loaded[(path, systemTypeInstance)] = o = TextAsset.Load(Path.Combine("Resources", path), systemTypeInstance);
			return o;
		}
	}

	// A bundle is the file or folder of that name in the data folder; its assets are found by their asset path
	// ("Assets/...") under the bundle's folder, or else under the data folder.
	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> open = new List<AssetBundle>();
		readonly string path;
		readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		AssetBundle(string path) { this.path = path; name = Path.GetFileName(path).ToLowerInvariant(); }
		public static AssetBundle LoadFromFile(string path)
		{
			if (open.Exists(b => b.path == path)) { Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
			if (!File.Exists(path) && !Directory.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			AssetBundle bundle = new AssetBundle(path);
			open.Add(bundle);
			return bundle;
		}
		public Object LoadAsset(string name, Type type)
		{
			if (!loaded.TryGetValue((name, type), out Object o) || o == null)
			{
				string inBundle = Directory.Exists(path) ? Path.Combine(path, name) : null;
				o = inBundle != null && (TextAsset.FromFile(inBundle) != null || File.Exists(inBundle)) ? TextAsset.Load(inBundle, type) : TextAsset.Load(name, type);
				loaded[(name, type)] = o;
			}
			return o;
		}
		public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in loaded.Values) Destroy(o);
			loaded.Clear();
			open.Remove(this);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal const int DontDestroyOnLoad = -1, Assets = -2;
		internal int handle;
		internal static readonly List<string> names = new List<string> { "Main" };
		public string name => handle >= 0 && handle < names.Count ? names[handle] : handle == DontDestroyOnLoad ? "DontDestroyOnLoad" : null;
		public string path => handle >= 0 ? "Assets/" + name + ".unity" : "";
	}

	// One scene is active at a time (the first is "Main"). A loaded scene holds no objects of its own (scenes are not
	// shipped), only those created while it is active; the objects made before stay alive (the host's main object
	// with them), where Unity would destroy those not kept by DontDestroyOnLoad.
	public static class SceneManager
	{
		static Scene active;
		public static int sceneCount => 1;
		public static Scene GetActiveScene() => active;
		public static Scene GetSceneAt(int index) => index == 0 ? active : throw new ArgumentException("Invalid scene index " + index);
		public static void LoadScene(string sceneName)
		{
			Scene.names.Add(sceneName);
			active = new Scene { handle = Scene.names.Count - 1 };
		}
	}
}
