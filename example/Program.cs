// The host's part: starts the module in an ABP application on SQLite, uses it and shuts it down.
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Zalvotia.Ics.Transporter;
using Zalvotia.Ics.Transporter.EntityFrameworkCore;
using Zalvotia.Ics.Transporter.Infos;

using var app = await AbpApplicationFactory.CreateAsync<TransporterEntityFrameworkCoreModule>(options =>
{
    options.Configuration.BasePath = AppContext.BaseDirectory;
    options.Services.AddDbContext<TransporterDbContext>((sp, db) => db.UseSqlite(
        sp.GetRequiredService<IConfiguration>().GetConnectionString(TransporterDbProperties.ConnectionStringName)));
});
await app.InitializeAsync();
using (var scope = app.ServiceProvider.CreateScope())
{
    var dbContext = scope.ServiceProvider.GetRequiredService<TransporterDbContext>();
    await dbContext.Database.OpenConnectionAsync();
    await dbContext.Database.EnsureCreatedAsync();

    var trucks = scope.ServiceProvider.GetRequiredService<ITransporterTruckRepository>();
    await trucks.InsertAsync(new TransporterTruck(Guid.NewGuid(), null, "Truck 1", "DEV-001", "Li Wei", "13800000001", 30, null));
    var truck2 = await trucks.InsertAsync(new TransporterTruck(Guid.NewGuid(), null, "Truck 2", "DEV-002", "Wang Fang", "13800000002", 60, null));
    var found = await trucks.GetAsync("DEV-002");
    Console.WriteLine($"DEV-002 is {found.Name}, driven by {found.Driver}");
    Console.WriteLine($"DEV-001 taken by another truck than Truck 2: {await trucks.CheckDeviceNoAsync(truck2.Id, "DEV-001")}");
}
await app.ShutdownAsync();
