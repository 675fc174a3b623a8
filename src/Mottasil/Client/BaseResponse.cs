using System.Text.Json.Serialization;

namespace EvreVex.Vcp.Sms.Mottasil.Client
{
    public class BaseResponse
    {
        /// <summary>
        /// Information about the error, if the request was not successful.
        /// </summary>
        [JsonInclude]
        [JsonPropertyName("error")]
        public ResponseErrorData Error { get; internal set; }

        /// <summary>
        /// Success means only that no "error" object was present in the body.
        /// </summary>
        public bool IsSuccess() => this.Error == null;
    }
}
