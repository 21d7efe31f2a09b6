/*
 * Fetches the channel list for one feed type by sending a GET to the backend's Channels API, with
 * that feed type as the only query parameter.
 */
namespace quameRia.Enderflix.Client.Azure
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.WindowsAzure.MobileServices;
    using Model;

    public class ChannelService : ServiceBase
    {
        public ChannelService(MobileServiceBase service, string feedType) : base(service, feedType)
        {
        }

        public async Task<IEnumerable<Channel>> RetrieveChannelsAsync()
        {
            var parameters = new Dictionary<string, string> {{"feedtype", this.FeedType}};
            // The JSON reply is deserialized straight into Channel objects, and any exception from
            // the call surfaces through the returned task.
            return await Service.Client.InvokeApiAsync<IEnumerable<Channel>>("Channels", System.Net.Http.HttpMethod.Get, parameters);
        }
    }
}
