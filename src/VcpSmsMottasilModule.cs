/*
 * Adds MottasilSmsProvider to the SMS options' provider list and depends on the id generator
 * module, which matches the provider's lazy use of IDistributedIdGenerator.
 */
using EvreVex.Vcp.IdGenerator;
using Ixtetor.Vcp.Modularity;

namespace EvreVex.Vcp.Sms
{
    [DependsOn(
        typeof(VcpSmsAbstractionsModule),
        typeof(VcpIdGeneratorModule)
    )]
    public class VcpSmsMottasilModule : VcpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            Configure<VcpSmsOptions>(options =>
            {
                options.Providers.Add<Mottasil.MottasilSmsProvider>();
            });
        }
    }
}
