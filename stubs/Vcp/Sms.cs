// Stand-in for the Vcp framework's SMS abstractions: the provider base, the options, and the sender that
// picks a provider for each message.
using System.Text.RegularExpressions;
using Ixtetor.Vcp.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace EvreVex.Vcp.Sms;

public class VcpSmsAbstractionsModule : VcpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context) =>
        context.Services.AddLogging().AddTransient<SmsSender>();
}

public class VcpSmsOptions
{
    public SmsProviderTypeList Providers { get; } = new();

    /// <summary>
    /// Each provider's configuration, by the provider's Name.
    /// </summary>
    public Dictionary<string, SmsProviderConfiguration> Configurations { get; } = new();
}

public class SmsProviderTypeList : List<Type>
{
    public void Add<TProvider>() where TProvider : SmsProviderBase => Add(typeof(TProvider));
}

public class SmsProviderConfiguration
{
    public string ServiceUrl { get; set; }

    public string AppKey { get; set; }

    public string AppSecret { get; set; }
}

public class SmsMessage(string phoneNumber, string text)
{
    public string PhoneNumber => phoneNumber;

    public string Text => text;

    public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
}

public class SmsSendException(string code, string message, string details, Exception innerException, LogLevel logLevel)
    : Exception(message, innerException)
{
    public string Code => code;

    public string Details => details;

    public LogLevel LogLevel => logLevel;
}

public interface ISmsProvider;

public abstract class SmsProviderBase
{
    public abstract string Name { get; }

    public abstract string PhoneNumberPattern { get; }

    public LazyServiceProvider LazyServiceProvider { get; set; }

    public SmsProviderConfiguration Configuration { get; set; }

    public ILoggerFactory LoggerFactory { get; set; }

    protected internal abstract Task SendSmsAsync(SmsMessage sms);
}

public class LazyServiceProvider(IServiceProvider services)
{
    public T LazyGetRequiredService<T>() => services.GetRequiredService<T>();
}

public class SmsSender(IServiceProvider services, IOptions<VcpSmsOptions> options, ILoggerFactory loggerFactory, ILogger<SmsSender> logger)
{
    /// <summary>
    /// Sends through the first provider whose PhoneNumberPattern matches the phone number.
    /// </summary>
    public async Task SendAsync(SmsMessage sms)
    {
        var provider = options.Value.Providers.Select(type => (SmsProviderBase)Activator.CreateInstance(type))
            .First(p => Regex.IsMatch(sms.PhoneNumber, p.PhoneNumberPattern));
        provider.LazyServiceProvider = new LazyServiceProvider(services);
        provider.Configuration = options.Value.Configurations[provider.Name];
        provider.LoggerFactory = loggerFactory;
        try
        {
            await provider.SendSmsAsync(sms);
        }
        catch (SmsSendException e)
        {
            logger.Log(e.LogLevel, e, "{Details}", e.Details);
            throw;
        }
    }
}
