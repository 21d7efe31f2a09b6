/*
 * Loads the channel list from the channel service into Channels and reports progress and failure
 * through the events inherited from ControllerBase. Channels is replaced only after a fetch
 * succeeds, so a failure leaves the previous list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using quameRia.Enderflix.Client.Azure;
using quameRia.Enderflix.Client.Model;

namespace quameRia.Enderflix.Client.Controller
{
    public class ChannelsController : ControllerBase
    {
        private const int MAX_RETRIES = 3;

        public ChannelsController(MobileServiceBase service)
            : base(service)
        {
        }

        public List<Channel> Channels { get; private set; } = new List<Channel>();

        public async Task RefreshAsync(int retryCount = 0)
        {
            this.RaiseCommunicationStarted("Loading Channels");
            try
            {
                var channels = await this.Service.ChannelService.RetrieveChannelsAsync();
                this.Channels = channels.ToList();
                this.RaiseCommunicationComplete();
            }
            catch (Exception)
            {
                var newRetryCount = retryCount + 1;
                // Counts 0 through 3 retry, so up to four attempts run back to back with no delay,
                // each raising CommunicationStarted again.
                if (retryCount < MAX_RETRIES)
                {
                    await this.RefreshAsync(newRetryCount);
                    return;
                }

                this.RaiseError("Oops. Couldn't load the channels");
            }
        }
    }
}
