using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Transporter
{
    /// <summary>
    /// Shared module that the domain module depends on; it adds no services of its own.
    /// </summary>
    public class TransporterDomainSharedModule : AbpModule
    {

    }
}
