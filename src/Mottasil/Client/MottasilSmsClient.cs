using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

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

        private static readonly HttpClient _client = new HttpClient();

        public MottasilSmsClient(string serviceUrl, string apiKey, ILogger<MottasilSmsClient> logger)
        {
            this.serviceUrl = serviceUrl;
            this.apiKey = apiKey;
            this.logger = logger;
        }

        public virtual async Task<SendSmsResponse> SendAsync(SendSmsRequest request)
        {
            HttpRequestMessage httpRequest = new HttpRequestMessage(
                HttpMethod.Post,
                serviceUrl.TrimEnd('/') + "/api/v1/message"
            );
            httpRequest.Headers.Add("X-API-KEY", apiKey);

            // Set the JSON payload to the request
            httpRequest.Content = new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json");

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
