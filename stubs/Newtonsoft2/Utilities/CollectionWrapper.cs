// Stand-in for Json.NET's Utilities.CollectionWrapper<T> under the game's renamed namespace
// Newtonsoft2.Json.Utilities (the game builds one only as an ahead-of-time compile hint): adds to the
// wrapped collection.
using System.Collections.Generic;

namespace Newtonsoft2.Json.Utilities
{
	public class CollectionWrapper<T>
	{
		private readonly ICollection<T> _collection;

		public CollectionWrapper(ICollection<T> collection)
		{
			_collection = collection;
		}

		public void Add(T item)
		{
			_collection.Add(item);
		}
	}
}
