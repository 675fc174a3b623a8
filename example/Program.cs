// Sends one SMS through the Vcp host's sender with the Mottasil module loaded:
// dotnet run --project example -- SERVICE_URL API_KEY PHONE TEXT [ID]
using EvreVex.Vcp.Sms;
using EvreVex.Vcp.Sms.Mottasil;
using Ixtetor.Vcp.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using var services = new ServiceCollection()
    .AddLogging(logging => logging.AddConsole())
    .AddModule<VcpSmsMottasilModule>()
    .Configure<VcpSmsOptions>(options => options.Configurations[MottasilSmsProvider.ProviderName] =
        new SmsProviderConfiguration { ServiceUrl = args[0], AppKey = args[1] })
    .BuildServiceProvider();
var sms = new SmsMessage(args[2], args[3]);
if (args.Length > 4)
    sms.Properties["Id"] = args[4];
await services.GetRequiredService<SmsSender>().SendAsync(sms);
Console.WriteLine($"Sent to {sms.PhoneNumber}");
