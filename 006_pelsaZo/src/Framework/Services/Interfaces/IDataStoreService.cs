/*
 * Checks, creates, destroys and shrinks a data store; only shrinking returns nothing.
 */
namespace pelsaZo.Framework.Services.Interfaces {
    public interface IDataStoreService {
        bool DataStoreExists();
        bool DestroyDataStore();
        bool CreateDataStore();
        void ShrinkDataStore();
    }
}
