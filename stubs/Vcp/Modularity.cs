// Stand-in for the Vcp framework's module system, the host that loads this module.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Ixtetor.Vcp.Modularity;

[AttributeUsage(AttributeTargets.Class)]
public class DependsOnAttribute(params Type[] dependedTypes) : Attribute
{
    public Type[] DependedTypes => dependedTypes;
}

public class ServiceConfigurationContext(IServiceCollection services)
{
    public IServiceCollection Services => services;
}

public abstract class VcpModule
{
    internal IServiceCollection Services;

    public virtual void ConfigureServices(ServiceConfigurationContext context)
    {
    }

    protected void Configure<TOptions>(Action<TOptions> configure) where TOptions : class => Services.Configure(configure);
}

public static class VcpModuleLoader
{
    /// <summary>
    /// Loads the module after the modules that its DependsOn names, each once.
    /// </summary>
    public static IServiceCollection AddModule<TModule>(this IServiceCollection services) where TModule : VcpModule
    {
        Load(typeof(TModule), services, []);
        return services;
    }

    private static void Load(Type type, IServiceCollection services, HashSet<Type> loaded)
    {
        if (!loaded.Add(type))
            return;
        foreach (var dependency in type.GetCustomAttributes<DependsOnAttribute>().SelectMany(a => a.DependedTypes))
            Load(dependency, services, loaded);
        var module = (VcpModule)Activator.CreateInstance(type);
        module.Services = services;
        module.ConfigureServices(new ServiceConfigurationContext(services));
    }
}
