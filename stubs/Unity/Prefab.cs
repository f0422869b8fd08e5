// Stand-in for Unity's prefab assets: a blank model (Assets.cs) takes what its "<path>.prefab" file in the data folder
// gives, in JSON: "bones", the paths of its child transforms ("Base/Pelvis/Spine"), and "components", each named by
// its script's class and given its serialized fields (objects, arrays, strings, numbers; a Unity object such as an
// AnimationClip is made with the fields given, its name and length).
using System;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	static class Prefab
	{
		internal static void Fill(GameObject g, string json)
		{
			JsonElement root = JsonDocument.Parse(json).RootElement;
			if (root.TryGetProperty("bones", out JsonElement bones))
				foreach (JsonElement path in bones.EnumerateArray())
				{
					Transform parent = g.transform;
					foreach (string part in path.GetString().Split('/'))
					{
						Transform child = parent.Find(part) ?? new GameObject(part, g.sceneHandle).transform;
						child.SetParent(parent, false);
						parent = child;
					}
				}
			if (root.TryGetProperty("components", out JsonElement components))
				foreach (JsonProperty c in components.EnumerateObject())
					Set(g.AddComponent(FindType(c.Name)), c.Value);
		}

		static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if (a.GetType(name) is Type t) return t;
			throw new ArgumentException("No script class " + name);
		}

		static void Set(object target, JsonElement fields)
		{
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				FieldInfo f = target.GetType().GetField(p.Name, all);
				PropertyInfo prop = f == null ? target.GetType().GetProperty(p.Name, all) : null;
				Type type = f?.FieldType ?? prop?.PropertyType ?? throw new ArgumentException("No field " + p.Name + " in " + target.GetType());
				object value = Value(type, p.Value);
				if (f != null) f.SetValue(target, value); else prop.SetValue(target, value);
			}
		}

		static object Value(Type type, JsonElement e)
		{
			if (type == typeof(string)) return e.GetString();
			if (type.IsArray)
			{
				Array a = Array.CreateInstance(type.GetElementType(), e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Value(type.GetElementType(), item), i++);
				return a;
			}
			if (e.ValueKind == JsonValueKind.Object)
			{
				object o = Activator.CreateInstance(type, true);
				Set(o, e);
				return o;
			}
			return Convert.ChangeType(e.GetDouble(), type);
		}
	}
}
