/*
 * Asks the backend's Hash API, via GET with the feed type as a query parameter, whether that
 * feed's content hash is still current.
 */
namespace quameRia.Enderflix.Client.Azure
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.WindowsAzure.MobileServices;
    using Model;

    public class HashService : ServiceBase
    {
        public HashService(MobileServiceBase service, string feedType) : base(service, feedType)
        {
        }

        public async Task<bool> Check()
        {
            var parameters = new Dictionary<string, string> { { "feedtype", this.FeedType } };
            var result = await Service.Client.InvokeApiAsync<HashCheck>("Hash", System.Net.Http.HttpMethod.Get, parameters);
            // Only the Result flag of the deserialized HashCheck reaches the caller.
            return result.Result;
        }
    }
}
