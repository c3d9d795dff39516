using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Domain;
using Volo.Abp.Modularity;
using Xunit;

namespace Zalvotia.Ics.Transporter.Tests
{
    public class TransporterTests
    {
        [Fact]
        public async Task Domain_module_starts_with_its_dependencies()
        {
            using var app = await AbpApplicationFactory.CreateAsync<TransporterDomainModule>(options =>
                options.Configuration.CommandLineArgs = new[] { "--Abp:Telemetry:IsEnabled=false" });
            await app.InitializeAsync();
            var modules = app.ServiceProvider.GetRequiredService<IModuleContainer>().Modules.Select(m => m.Type).ToList();
            Assert.Contains(typeof(TransporterDomainModule), modules);
            Assert.Contains(typeof(TransporterDomainSharedModule), modules);
            Assert.Contains(typeof(AbpDddDomainModule), modules);
            await app.ShutdownAsync();
        }
    }
}
