/*
 * Caches Unity assets of one type loaded from a single Resources folder, keyed by string. Get
 * loads an asset the first time it is asked for and keeps the result. LoadAll fills the cache with
 * every asset in the folder. The remove methods only drop cache entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MiteZa.Core.Assets
{
	public class ResourceDatabase<T> where T : Object
	{
		public readonly Dictionary<string, Resource> loadedResources = new Dictionary<string, Resource>();
		private readonly string path;

		/// <summary>
		/// Yields the text after the last slash of each key, so "Items/sword" gives "sword" and a
		/// plain name stays as it is.
		/// </summary>
		public IEnumerable<string> Keys => loadedResources.Keys.Select(x => x.Split('/').Last());

		public ResourceDatabase(string folderPath)
		{
			path = folderPath;
		}

		public T Get(string name)
		{
			if (!loadedResources.ContainsKey(name))
			{
				return LoadSingle(name);
			}

			return loadedResources[name].asset;
		}

		private T LoadSingle(string name)
		{
			var searchPath = path + "/" + name;
			var resource = Resources.Load<T>(searchPath);
			// The entry is stored even when Resources.Load returned null, so later Get calls for
			// that name return the cached null without loading again.
			loadedResources.Add(name,
				new Resource()
				{
					path = searchPath,
					name = name,
					asset = resource
				});

			return resource;
		}

		public void LoadAll()
		{
			foreach (var item in Resources.LoadAll<T>(path))
			{
				var searchPath = path + "/" + item.name;
				// Keys here are folder path plus asset name. Dictionary.Add throws on a duplicate
				// key, so LoadAll cannot run twice without RemoveAll in between.
				loadedResources.Add(searchPath,
					new Resource() {path = path, name = item.name, asset = item} );
			}
		}


		public void RemoveSingle(string name)
		{
			loadedResources.Remove(name);
		}

		public void RemoveAll()
		{
			loadedResources.Clear();
		}

		public int Count()
		{
			return loadedResources.Count;
		}

		public class Resource
		{
			public string path;
			public string name;
			public T asset;
		}
	}
}
