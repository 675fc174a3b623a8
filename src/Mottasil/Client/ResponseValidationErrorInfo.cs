using System;
using System.Text.Json.Serialization;

namespace EvreVex.Vcp.Sms.Mottasil.Client
{
    /// <summary>
    /// One field-level validation failure. Members lists the request fields it refers to.
    /// </summary>
    [Serializable]
    public class ResponseValidationErrorInfo
    {
        /// <summary>
        /// The validation message
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("message")]
        public string Message { get; internal set; }

        /// <summary>
        /// The fields related to validation
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("members")]
        public string[] Members { get; internal set; }
    }
}
