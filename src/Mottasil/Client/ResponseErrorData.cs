using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Serialization;

namespace EvreVex.Vcp.Sms.Mottasil.Client
{
    /// <summary>
    /// Data structure to carry error information of requests.
    /// </summary>
    /// <remarks>
    /// It contains the machine readable format of error private information.
    /// </remarks>
    [DebuggerDisplay("{Code,nq} - {Message,nq}")]
    [Serializable]
    public class ResponseErrorData
    {

        /// <summary>
        /// Gets or sets the machine readable error code of the client.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("code")]
        public string Code { get; internal set; }

        /// <summary>
        /// Gets or sets the readable error message of the client.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("message")]
        public string Message { get; internal set; }

        /// <summary>
        /// Gets or sets an explanation for the developer for debugging the error.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("developerMessage")]
        public string DeveloperMessage { get; internal set; }

        /// <summary>
        /// Gets or sets a human readable explanation for the error.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("details")]
        public string Details { get; internal set; }

        /// <summary>
        /// Gets or sets the extra data related to the error.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("data")]
        public IDictionary<string, object> Data { get; internal set; } = new Dictionary<string, object>();

        /// <summary>
        /// Gets or sets the validation errors for fields if it exists.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("validationErrors")]
        public List<ResponseValidationErrorInfo> ValidationErrors { get; internal set; } = new List<ResponseValidationErrorInfo>();
    }
}
