/*
 * Sends each SMS through the Mottasil gateway by building a client from the current configuration,
 * mapping the message to a request with a reference id, and throwing SmsSendException when the
 * reply carries an error. The reference id is the message's "Id" property, or a distributed id
 * when that is missing or blank.
 */
using EvreVex.Vcp.IdGenerator;
using EvreVex.Vcp.Sms.Mottasil.Client;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace EvreVex.Vcp.Sms.Mottasil
{
    public class MottasilSmsProvider : SmsProviderBase, ISmsProvider
    {
        public const int DEFAULT_ERROR_CODE = 1000;
        public const string ProviderName = "Mottasil";
        public const string ProviderPhoneNumberPattern = ".*";

        public override string Name => ProviderName;

        public override string PhoneNumberPattern => ProviderPhoneNumberPattern;

        protected IDistributedIdGenerator DistributedIdGenerator => LazyServiceProvider.LazyGetRequiredService<IDistributedIdGenerator>();

        protected override async Task SendSmsAsync(SmsMessage sms)
        {
            // A new client is made per message, so configuration changes apply on the next send,
            // while connections are still pooled through the client's static HttpClient.
            var client = CreateClient();
            var request = new SendSmsRequest
            {
                To = sms.PhoneNumber,
                Text = sms.Text,
                RefId = GetOrGenerateRefId(sms)
            };
            var response = await client.SendAsync(request);
            // Non-success HTTP statuses already throw inside the client, so this handles a
            // successful status whose body holds an error object.
            if(!response.IsSuccess())
            {
                throw new SmsSendException(response.Error.Code, response.Error.Message, "phoneNumber:" + sms.PhoneNumber + ",errCode:" + response.Error.Code + ",errMsg:" + response.Error.Message, null, LogLevel.Warning);
            }
        }

        protected virtual string GetOrGenerateRefId(SmsMessage sms)
        {
            string id = null;
            // For example, an Id of 42 gives "42", while an absent, null or whitespace-only Id
            // falls through to a generated id.
            if (sms.Properties.TryGetValue("Id", out object idObj))
            {
                if (idObj != null)
                    id = idObj.ToString();
            }
            if (String.IsNullOrWhiteSpace(id))
            {
                id = $"{DistributedIdGenerator.Create()}";
            }
            return id;
        }

        protected virtual MottasilSmsClient CreateClient()
        {
            var serviceUrl = Configuration.ServiceUrl;
            // AppKey wins, and AppSecret is used only when AppKey is null, not when it is empty.
            var apiKey = Configuration.AppKey ?? Configuration.AppSecret;
            return new MottasilSmsClient(
                serviceUrl,
                apiKey,
                LoggerFactory?.CreateLogger<MottasilSmsClient>() ?? NullLogger<MottasilSmsClient>.Instance
            );
        }
    }
}
