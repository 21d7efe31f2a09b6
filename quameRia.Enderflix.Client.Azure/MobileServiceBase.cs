/*
 * Builds the mobile service client and one instance of each client service, and acts as the shared
 * hub those services reach through their Service property to get the client and each other. The
 * services that persist local data receive the same storage object, and their constructors load
 * that data at once, so creating this object reads storage.
 */
using System;
using System.Net.Http;
using Microsoft.WindowsAzure.MobileServices;
using quameRia.Enderflix.Client.Azure.Interfaces;

namespace quameRia.Enderflix.Client.Azure
{
    public class MobileServiceBase
    {
        private const string ServiceUrl = "https://videos-backend.example";

        public MobileServiceBase(string feedType, IStoragePersistence storagePersistence)
        {
            // The ENDERFLIX_SERVICE_URL environment variable overrides the built-in endpoint when
            // set, and null is passed for the message handlers.
            Client = new MobileServiceClient(Environment.GetEnvironmentVariable("ENDERFLIX_SERVICE_URL") ?? ServiceUrl, (HttpMessageHandler[])null);

            StoragePersistence = storagePersistence;

            ChannelService = new ChannelService(this, feedType);
            VideoService = new VideoService(this, feedType, storagePersistence);
            RecentsService = new RecentsService(this, feedType, storagePersistence);
            FavoritesService = new FavoritesService(this, feedType, storagePersistence);
            ParentalControlsService = new ParentalControlsService(this, feedType, storagePersistence);
            HashService = new HashService(this, feedType);
        }

        public MobileServiceClient Client { get; private set; }

        public ChannelService ChannelService { get; private set; }

        public VideoService VideoService { get; private set; }

        public RecentsService RecentsService { get; private set; }

        public FavoritesService FavoritesService { get; private set; }

        public ParentalControlsService ParentalControlsService { get; private set; }

		public IStoragePersistence StoragePersistence { get; private set; }

		public HashService HashService { get; private set; }
    }
}
