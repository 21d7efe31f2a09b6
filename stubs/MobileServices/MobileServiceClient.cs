/*
 * Stand-in for the backend client MobileServiceClient, whose package no registry here serves: only
 * the members the services call. InvokeApiAsync sends one HTTP request to {url}/api/{api} with the
 * parameters as the query string and no body; a non-success status throws, and the JSON reply is
 * read with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceClient
    {
        private readonly HttpClient _http = new HttpClient();
        private readonly string _url;

        public MobileServiceClient(string mobileAppUri, HttpMessageHandler[] handlers)
        {
            _url = mobileAppUri.TrimEnd('/');
        }

        public async Task<T> InvokeApiAsync<T>(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            return JsonConvert.DeserializeObject<T>(await SendAsync(apiName, method, parameters));
        }

        public Task InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            return SendAsync(apiName, method, parameters);
        }

        private async Task<string> SendAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            var query = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            using (var response = await _http.SendAsync(new HttpRequestMessage(method, _url + "/api/" + apiName + "?" + query)))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }
    }
}
