/*
 * Error data for rate-limited requests: construction presets Code to "TooManyRequests", and
 * RetryAfter optionally carries how long to wait.
 */
using System;
using System.Text.Json.Serialization;

namespace EvreVex.Vcp.Sms.Mottasil.Client
{
    [Serializable]
    public class TooManyRequestsErrorData : ResponseErrorData
    {
        public TooManyRequestsErrorData()
        {
            Code = "TooManyRequests";
        }

        [JsonInclude]
        [JsonPropertyName("retryAfter")]
        public TimeSpan? RetryAfter { get; internal set; }
    }
}
