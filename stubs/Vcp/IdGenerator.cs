// Stand-in for the Vcp framework's id generator module: unique ids from version-7 Guids.
using Ixtetor.Vcp.Modularity;
using Microsoft.Extensions.DependencyInjection;

namespace EvreVex.Vcp.IdGenerator;

public interface IDistributedIdGenerator
{
    Guid Create();
}

public class GuidDistributedIdGenerator : IDistributedIdGenerator
{
    public Guid Create() => Guid.CreateVersion7();
}

public class VcpIdGeneratorModule : VcpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context) =>
        context.Services.AddSingleton<IDistributedIdGenerator, GuidDistributedIdGenerator>();
}
