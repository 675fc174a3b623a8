using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace EvreVex.Vcp.Sms.Mottasil.Client
{
    /// <summary>
    /// Sends one message per call to the gateway. All instances share one HttpClient, so its
    /// connections are pooled and reused.
    /// </summary>
    public class MottasilSmsClient
    {
        private readonly string serviceUrl;
        private readonly string apiKey;
        private readonly ILogger<MottasilSmsClient> logger;

        private static readonly System.Net.Http.HttpClient _client = new System.Net.Http.HttpClient();

        public MottasilSmsClient(string serviceUrl, string apiKey, ILogger<MottasilSmsClient> logger)
        {
            this.serviceUrl = serviceUrl;
            this.apiKey = apiKey;
            this.logger = logger;
        }

        public virtual async Task<SendSmsResponse> SendAsync(SendSmsRequest request)
        {
            System.Net.Http.HttpRequestMessage httpRequest = new System.Net.Http.HttpRequestMessage(
                System.Net.Http.HttpMethod.Post,
                serviceUrl.TrimEnd('/') + "/api/v1/message"
            );
            httpRequest.Headers.Add("X-API-KEY", apiKey);

            // Set the JSON payload to the request
            var jsonPayload = JsonSerializer.Serialize(request);
            var requestContent = new System.Net.Http.StringContent(jsonPayload, System.Text.Encoding.UTF8, "application/json");
            httpRequest.Content = requestContent;

            // Send the request and get the response
            var response = await _client.SendAsync(httpRequest);

            // A non-success HTTP status throws here, so IsSuccess only sees error bodies that came
            // back with a success status.
            response.EnsureSuccessStatusCode();

            // Parse the response content as JSON
            var responseContent = await response.Content.ReadAsStringAsync();
            // Returns null when the body is the JSON literal null, and throws JsonException when
            // the body is empty or not JSON.
            return JsonSerializer.Deserialize<SendSmsResponse>(responseContent);
        }
    }
}
