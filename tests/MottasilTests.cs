using System.Net;
using System.Net.Sockets;
using Ixtetor.Vcp.Modularity;
using Microsoft.Extensions.DependencyInjection;
using MottasilGateway;
using Xunit;

namespace EvreVex.Vcp.Sms.Mottasil.Tests;

public sealed class MottasilTests : IDisposable
{
    private const string Key = "test-key";
    private readonly StringWriter printed = new();
    private readonly string url;
    private readonly HttpListener gateway;

    public MottasilTests()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        url = $"http://127.0.0.1:{((IPEndPoint)socket.LocalEndpoint).Port}";
        socket.Stop();
        gateway = Gateway.Start(url, Key, printed);
    }

    public void Dispose() => gateway.Close();

    private ServiceProvider Host(string appKey = Key, string appSecret = null) => new ServiceCollection()
        .AddModule<VcpSmsMottasilModule>()
        .Configure<VcpSmsOptions>(options => options.Configurations[MottasilSmsProvider.ProviderName] =
            new SmsProviderConfiguration { ServiceUrl = url, AppKey = appKey, AppSecret = appSecret })
        .BuildServiceProvider();

    [Fact]
    public async Task HostSendsThroughMottasilWithIdAsRefId()
    {
        var sms = new SmsMessage("+963911000111", "Hello");
        sms.Properties["Id"] = "order-17";
        await Host().GetRequiredService<SmsSender>().SendAsync(sms);
        Assert.Equal("id:1 refId:order-17 to:+963911000111 text:Hello", printed.ToString().Trim());
    }
}
