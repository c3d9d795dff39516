// The host's part: starts the module in an ABP application, uses it and shuts it down.
using System;
using Volo.Abp;
using Zalvotia.Ics.Transporter;

using var app = await AbpApplicationFactory.CreateAsync<TransporterDomainModule>(options =>
{
    options.Configuration.BasePath = AppContext.BaseDirectory;
});
await app.InitializeAsync();
Console.WriteLine($"{nameof(TransporterDomainModule)} started");
await app.ShutdownAsync();
