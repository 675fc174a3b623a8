namespace EvreVex.Vcp.Sms.Mottasil.Client
{
    /// <summary>
    /// Id and RefId have no JsonPropertyName, so they bind only to matching property names.
    /// </summary>
    public class SendSmsResponse : BaseResponse
    {
        public int Id { get; set; }

        public string RefId { get; set; }
    }
}
