/*
 * Holds objects under string keys in one shared dictionary, which csy empties in a single call.
 */
using System.Collections.Generic;

internal class CacheHolder
{
	internal Dictionary<string, object> Items = new Dictionary<string, object>();

	internal void csy()
	{
		this.Items.Clear();
	}
}
