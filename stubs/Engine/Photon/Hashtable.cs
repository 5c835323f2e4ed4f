// A plain in-process stand-in for Photon's ExitGames.Client.Photon types, written for this project; not Photon.
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>Dictionary whose indexer reads null for a missing key.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public Hashtable(IDictionary<object, object> from) : base(from) { }

		public new object this[object key]
		{
			get { return TryGetValue(key, out object v) ? v : null; }
			set { base[key] = value; }
		}
	}

	public static class Extensions
	{
		/// <summary>Copies every entry of add into target, overwriting existing keys.</summary>
		public static void Merge(this IDictionary target, IDictionary add)
		{
			if (add == null || ReferenceEquals(target, add)) return;
			foreach (object key in new ArrayList(add.Keys)) target[key] = add[key];
		}
	}
}
