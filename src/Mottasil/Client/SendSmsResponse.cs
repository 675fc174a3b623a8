/*
 * The reply to one send: Id and RefId sit beside the inherited Error, which IsSuccess tests for
 * null.
 */
using System.Text.Json.Serialization;

namespace EvreVex.Vcp.Sms.Mottasil.Client
{
    public class SendSmsResponse : BaseResponse
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("refId")]
        public string RefId { get; set; }
    }
}
