/*
 * Tests the Mottasil SMS module against the in-process gateway that each test instance starts on a
 * free loopback port and closes in Dispose. Some tests call MottasilSmsClient directly, and others
 * build a host with the module and send through SmsSender. The gateway's printed lines, captured
 * in a StringWriter, show which messages it accepted. xUnit creates a new instance for each test,
 * so every test gets a fresh gateway whose ids start at 1 and an empty log.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using EvreVex.Vcp.Sms.Mottasil.Client;
using Ixtetor.Vcp.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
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
        // Port 0 lets the OS choose a free port; the socket is stopped again so that the gateway's
        // HttpListener can take that port.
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

    /// <summary>
    /// Only ids[0] is used, as the message's Id property; with no ids, Properties gets no "Id"
    /// entry.
    /// </summary>
    private Task Send(ServiceProvider host, string text = "Hello", params object[] ids)
    {
        // SmsSender takes the first provider whose pattern matches, so this number must match the
        // Mottasil provider's pattern.
        var sms = new SmsMessage("+963911000111", text);
        if (ids.Length > 0)
            sms.Properties["Id"] = ids[0];
        return host.GetRequiredService<SmsSender>().SendAsync(sms);
    }

    private Task<SendSmsResponse> SendWithClient(string text) =>
        new MottasilSmsClient(url, Key, NullLogger<MottasilSmsClient>.Instance)
            .SendAsync(new SendSmsRequest { To = "+963911000111", Text = text, RefId = "order-17" });

    [Fact]
    public async Task ClientGetsIdAndRefIdBack()
    {
        var response = await SendWithClient("Hello");
        Assert.True(response.IsSuccess());
        Assert.Equal((1, "order-17"), (response.Id, response.RefId));
    }

    [Fact]
    public async Task HostSendsThroughMottasilWithIdAsRefId()
    {
        await Send(Host(), "Hello", "order-17");
        // The Id property arrives as the gateway's refId, and the gateway's first accepted message
        // gets id 1.
        Assert.Equal("id:1 refId:order-17 to:+963911000111 text:Hello", printed.ToString().Trim());
    }

    [Fact]
    public async Task ModuleRegistersProviderAndGeneratesMissingRefIdsOverOneConnection()
    {
        var host = Host();
        Assert.Equal([typeof(MottasilSmsProvider)], host.GetRequiredService<IOptions<VcpSmsOptions>>().Value.Providers);
        await Send(host);
        // [null] makes ids a one-element array holding null, so Id is set to null; a bare null
        // would bind ids itself to null.
        await Send(host, "Hello", [null]);
        await Send(host, "Hello", " ");
        // Each line reads "id:N refId:X to:... text:...", so word 1 is "refId:X", and [6..] drops
        // the six characters of "refId:".
        var refIds = printed.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split(' ')[1][6..]).ToList();
        // No Id, a null Id and a blank " " Id each get their own generated Guid.
        Assert.Equal(3, refIds.Distinct().Count());
        Assert.All(refIds, refId => Assert.True(Guid.TryParse(refId, out _)));
        // Only the client end has the gateway's port as its remote port, so a single established
        // connection means the three sends reused one connection.
        Assert.Single(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
            c => c.RemoteEndPoint.Port == new Uri(url).Port && c.State == TcpState.Established);
    }

    [Fact]
    public async Task ErrorBodyIsNotSuccessAndBecomesSmsSendException()
    {
        // Empty text fails the gateway's check, and the client returns the error body rather than
        // throwing.
        var response = await SendWithClient("");
        Assert.False(response.IsSuccess());
        Assert.Equal("InvalidRequest", response.Error.Code);
        Assert.Equal(["text"], response.Error.ValidationErrors.Single().Members);

        var e = await Assert.ThrowsAsync<SmsSendException>(() => Send(Host(), ""));
        Assert.Equal(("InvalidRequest", "The message is not valid.", LogLevel.Warning), (e.Code, e.Message, e.LogLevel));
        Assert.Equal("phoneNumber:+963911000111,errCode:InvalidRequest,errMsg:The message is not valid.", e.Details);
        // The gateway prints only accepted messages.
        Assert.Empty(printed.ToString());
    }

    [Fact]
    public async Task KeyIsAppKeyElseAppSecretAndWrongKeyThrows()
    {
        // A null AppKey falls back to AppSecret as the key.
        await Send(Host(null, Key));
        // When AppKey is set, AppSecret is ignored, since "other" would be rejected.
        await Send(Host(Key, "other"));
        // An empty AppKey does not fall back to AppSecret, and the 401 comes out as
        // HttpRequestException, not SmsSendException.
        var e = await Assert.ThrowsAsync<HttpRequestException>(() => Send(Host("", Key)));
        Assert.Equal(HttpStatusCode.Unauthorized, e.StatusCode);
    }

    [Fact]
    public void TooManyRequestsKeepsCodeAndReadsRetryAfter()
    {
        // The JSON carries no code, yet Code reads "TooManyRequests"; "00:00:30" parses as 30
        // seconds.
        var error = JsonSerializer.Deserialize<TooManyRequestsErrorData>("""{"retryAfter":"00:00:30"}""");
        Assert.Equal(("TooManyRequests", TimeSpan.FromSeconds(30)), (error.Code, error.RetryAfter));
    }
}
