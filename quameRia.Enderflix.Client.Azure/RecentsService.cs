/*
 * Keeps a most-recent-first list of watched videos, capped at 20 entries and persisted under one
 * storage key. Videos are matched by Id. Every add or remove call saves the list, even when a
 * removal finds nothing to remove.
 */
using System.Collections.Generic;
using System.Linq;
using quameRia.Enderflix.Client.Azure.Interfaces;
using quameRia.Enderflix.Client.Model;

namespace quameRia.Enderflix.Client.Azure
{
    public class RecentsService : ServiceBase
    {
        private const int MAX_RECENTS = 20;
        private const string STORAGE_KEY = "Recents";
        private IStoragePersistence _storagePersistence;

        public RecentsService(MobileServiceBase service, string feedType, IStoragePersistence storagePersistence):
            base(service, feedType)
        {
            Recents = new List<Video>();

            _storagePersistence = storagePersistence;

            Load();
        }

        public List<Video> Recents { get; private set; }

        public void AddVideoToRecents(Video video)
        {
            var existing = Recents.FirstOrDefault(x => (x.Id == video.Id));
            if (existing == null)
            {
                // New videos go to the front. With 20 entries already stored, adding a new one
                // makes 21, and the entry at index 20, the oldest, is dropped.
                Recents.Insert(0, video);

                if (Recents.Count > MAX_RECENTS)
                {
                    Recents.RemoveAt(Recents.Count - 1);
                }
            }
            else
            {
                // A repeat moves the stored instance to the front, so the count stays the same and
                // the previously stored object is kept rather than the one passed in.
                Recents.Remove(existing);
                Recents.Insert(0, existing);
            }

            Save();
        }

        public void RemoveVideoFromRecents(Video video)
        {
            var recent = Recents.FirstOrDefault(x => (x.Id == video.Id));
            if (recent != null)
            {
                Recents.Remove(recent);
            }

            Save();
        }

        public void Refresh()
        {
            Load();
        }

        private void Load()
        {
            Recents = _storagePersistence.Load<List<Video>>(STORAGE_KEY);
        }

        private void Save()
        {
            _storagePersistence.Save<List<Video>>(Recents, STORAGE_KEY);
        }
    }
}
