/*
 * One ini section as stored in memory: its name, whether Flush writes it out, and its key/value
 * pairs. Keys are matched case-insensitively and kept in insertion order, which is the order Flush
 * writes them. Reads go through the shared ParseInt, and the SetDouble and SetString forwarders
 * write back through the owning SaveStore under this section's name.
 */
using System;
using System.Collections.Generic;

internal partial class SaveStore
{
	internal class Section
	{
		internal readonly string Name;
		/// <summary>
		/// OpenRecord sets this to false for the sections it creates, and Flush then skips them.
		/// </summary>
		internal bool Persistent = true;
		/// <summary>
		/// Replacing the value of an existing key keeps its position, so rewritten keys stay where
		/// they first appeared in the file.
		/// </summary>
		internal readonly OrderedDictionary<string, string> Values = new OrderedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal Section(string name)
		{
			this.Name = name;
		}

		internal int GetInt(string key, int def, bool addDefault)
		{
			string value;
			// A stored but unparsable value gives def and is left unchanged.
			if (this.Values.TryGetValue(key, out value))
				return SaveStore.ParseInt(value, def);
			if (addDefault)
				this.Values[key] = def.ToString();
			return def;
		}

		/// <summary>
		/// Goes through the store, which looks the section up by name again rather than using this
		/// instance.
		/// </summary>
		internal void SetDouble(string key, double value, SaveStore store) { store.SetDouble(this.Name, key, value); }
		internal void SetString(string key, string value, SaveStore store) { store.SetString(this.Name, key, value); }
	}
}
