/*
 * Keyed load and save of whole objects, shared by the persisting services.
 */
namespace quameRia.Enderflix.Client.Azure.Interfaces
{
    public interface IStoragePersistence
    {
        T Load<T>(string key) where T : new();

        void Save<T>(T item, string key);
    }
}
