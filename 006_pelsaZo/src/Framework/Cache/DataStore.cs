/*
 * Process-wide cache with two separate maps, one keyed by a generic type argument and one keyed by
 * a string name. Current lazily creates the single instance, and the private constructor forces
 * callers to use it. Adding to an existing key overwrites its entry, reads of a missing key return
 * null, and Clear empties both maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace pelsaZo.Framework.Cache {
	public class DataStore {
		static DataStore instance;

		Dictionary<Type, object> cacheDictionary = new Dictionary<Type, object>();
		Dictionary<string, object> cacheDictionaryByName = new Dictionary<string, object>();

		DataStore() {

		}

		public static DataStore Current {
			get {
				if (instance == null) {
					instance = new DataStore();
				}
				return instance;
			}
		}

		public void Clear() {
			cacheDictionary.Clear();
			cacheDictionaryByName.Clear();
		}

		/// <summary>
		/// The key is typeof(T), the compile-time type argument, not value.GetType(). A value added
		/// through AddIntoCache&lt;IFoo&gt; is filed under IFoo and is only found again by
		/// GetObjectFromCache&lt;IFoo&gt;.
		/// </summary>
		public void AddIntoCache<T>(T value) {
			if (cacheDictionary.Keys.Contains(typeof(T))) {
				cacheDictionary[typeof(T)] = value;
			} else {
				cacheDictionary.Add(typeof(T), value);
			}
		}

		public T GetObjectFromCache<T>() where T : class {
			var retVal = default(T);
			if (cacheDictionary.Keys.Contains(typeof(T))) {
				// The `as` cast returns null when the stored value is not a T, so a wrong type
				// reads the same as a missing entry.
				retVal = cacheDictionary[typeof(T)] as T;
			}
			return retVal;
		}

		public void AddIntoCacheByName<T>(T value, string keyName) {
			if (cacheDictionaryByName.ContainsKey(keyName)) {
				cacheDictionaryByName[keyName] = value;
			} else {
				cacheDictionaryByName.Add(keyName, value);
			}
		}

		public object GetObjectFromCache(string key) {
			if (cacheDictionaryByName.ContainsKey(key)) {
				return cacheDictionaryByName[key];
			}
			return null;
		}
	}
}
