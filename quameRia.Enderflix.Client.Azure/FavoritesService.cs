/*
 * Keeps the user's favorite videos in a list that is read from and written back to key-value
 * storage under one key. Videos are matched by Id, so a different instance with the same Id counts
 * as the same favorite. Every change that alters the list is saved right away. Refresh replaces
 * the in-memory list with whatever storage currently holds.
 */
using System.Collections.Generic;
using quameRia.Enderflix.Client.Azure.Interfaces;
using quameRia.Enderflix.Client.Model;

namespace quameRia.Enderflix.Client.Azure
{
    public class FavoritesService : ServiceBase
    {
        private const string STORAGE_KEY = "Favorites";
        private IStoragePersistence _storagePersistence;

        public FavoritesService(MobileServiceBase service, string feedType, IStoragePersistence storagePersistence):
            base(service, feedType)
        {
            // This empty list is replaced by Load below, so Favorites ends up holding whatever
            // list storage returns.
            Favorites = new List<Video>();

            _storagePersistence = storagePersistence;

            Load();
        }

        public List<Video> Favorites { get; private set; }

        public bool IsFavorite(Video video)
        {
            return Favorites.Exists(x => (x.Id == video.Id));
        }

        public void AddVideoToFavorites(Video video)
        {
            if (!Favorites.Exists(x => (x.Id == video.Id)))
            {
                Favorites.Add(video);

                Save();
            } 
        }

        public void RemoveVideoFromFavorites(Video video)
        {
            int index = Favorites.FindIndex(x => (x.Id == video.Id));

            if (index >= 0)
            {
                Favorites.RemoveAt(index);

                Save();
            }
        }

        private void Load()
        {
            Favorites = _storagePersistence.Load<List<Video>>(STORAGE_KEY);
        }

        private void Save()
        {
            _storagePersistence.Save<List<Video>>(Favorites, STORAGE_KEY);
        }

        public void Refresh()
        {
            Load();
        }
    }
}
