/*
 * Forwards data-store lifecycle calls to the injected IDatabase.
 */
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Framework.Services {
	class DataStoreService : IDataStoreService {
		IDatabase database;
		public DataStoreService(IDatabase database) {
			this.database = database;
		}

		public bool DataStoreExists() {
			return database.Exists();
		}

		public bool DestroyDataStore() {
			return database.Drop();
		}

		public bool CreateDataStore() {
			database.Create();
			// Returns true whenever Create returns without throwing.
			return true;
		}

		public void ShrinkDataStore() {
			database.Shrink();
		}
	}
}
