/*
 * Body of one send request, serialized without options, so property names stay as declared and an
 * unset Region or Priority is written as null.
 */
using System.ComponentModel.DataAnnotations;

namespace EvreVex.Vcp.Sms.Mottasil.Client
{
    public class SendSmsRequest
    {
        [Required]
        public string Text { get; set; }

        [Required]
        public string To { get; set; }

        [Required]
        public string RefId { get; set; }

        public string Region { get; set; }

        public int? Priority { get; set; }
    }
}
