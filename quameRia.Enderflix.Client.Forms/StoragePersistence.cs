/*
 * Forwards Load and Save to the platform's own IStoragePersistence, found through the Xamarin
 * DependencyService, so shared code can persist values by key.
 */
namespace quameRia.Enderflix.Client.Forms
{
    using quameRia.Enderflix.Client.Azure.Interfaces;

    using Xamarin.Forms;

    public class StoragePersistence : IStoragePersistence
    {
        private IStoragePersistence _implementation;

        public StoragePersistence()
        {
            // The implementation is resolved once, at construction. DependencyService.Get returns
            // null when no implementation is registered.
            this._implementation = DependencyService.Get<IStoragePersistence>();
        }

        #region Implementation of IStoragePersistence

        public T Load<T>(string key) where T : new()
        {
            return this._implementation.Load<T>(key);
        }

        public void Save<T>(T item, string key)
        {
            this._implementation.Save(item, key);
        }

        #endregion
    }
}
