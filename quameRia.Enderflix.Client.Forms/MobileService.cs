/*
 * Exposes one process-wide backend service for the "minecraft" feed with a new StoragePersistence,
 * created when the type initializes. The private constructor stops other code from creating more
 * instances.
 */
using System.Net.Http;

using quameRia.Enderflix.Client.Azure;
using quameRia.Enderflix.Client.Azure.Interfaces;

namespace quameRia.Enderflix.Client.Forms
{
    /// <summary>
    /// All service behaviour comes from MobileServiceBase; this subclass only fixes its constructor
    /// arguments.
    /// </summary>
    public class MobileService : MobileServiceBase
    {
        // ################################################################
        // Constructor
        // ################################################################

        private MobileService(string feedType, IStoragePersistence storagePersistence) : base(feedType, storagePersistence)
        {
        }

        // ################################################################
        // Properties
        // ################################################################

        public static MobileService DefaultInstance { get; private set; } = new MobileService("minecraft", new StoragePersistence());
    }
}
