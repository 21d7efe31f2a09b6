/*
 * Keeps each value as JSON text in its own file inside one folder, so Load gives back what Save
 * last wrote under the same key. The parameterless constructor uses the local application data
 * folder and has it created if missing; the other takes any folder. Save creates the folder first,
 * and Load of a key with no file returns new T() instead of throwing.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using quameRia.Enderflix.Client.Azure.Interfaces;
using quameRia.Enderflix.Client.Forms;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileStoragePersistence))]

namespace quameRia.Enderflix.Client.Forms
{
    /// <summary>
    /// The app's storage: one JSON file a key in the app's local data folder.
    /// </summary>
    public class FileStoragePersistence : IStoragePersistence
    {
        private readonly string _folder;

        public FileStoragePersistence() : this(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create))
        {
        }

        public FileStoragePersistence(string folder)
        {
            _folder = folder;
        }

        public T Load<T>(string key) where T : new()
        {
            var path = PathOf(key);

            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : new T();
        }

        public void Save<T>(T item, string key)
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(PathOf(key), JsonConvert.SerializeObject(item));
        }

        private string PathOf(string key)
        {
            // Key "a" is stored as "a.json" in the folder.
            return Path.Combine(_folder, key + ".json");
        }
    }
}
