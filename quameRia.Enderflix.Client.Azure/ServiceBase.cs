/*
 * Base for services that hold the shared service hub and a feed type, with FeedType still writable
 * after construction.
 */
using Microsoft.WindowsAzure.MobileServices;

namespace quameRia.Enderflix.Client.Azure
{
    public class ServiceBase
    {
        public ServiceBase(MobileServiceBase service, string feedType)
        {
            Service = service;
            FeedType = feedType;
        }

        public string FeedType { get; set; }

        protected MobileServiceBase Service { get; private set; }
    }
}
