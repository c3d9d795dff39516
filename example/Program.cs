// The host's part: starts the module in an ABP application on SQLite, uses it and shuts it down.
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Zalvotia.Ics.Transporter;
using Zalvotia.Ics.Transporter.EntityFrameworkCore;
using Zalvotia.Ics.Transporter.Infos;
using Zalvotia.Ics.Transporter.Records;

// Starts the EF Core module as an ABP application, registers TransporterDbContext on SQLite with
// the connection string named by TransporterDbProperties.ConnectionStringName, and creates the
// schema. It then adds two trucks, looks one up by device number and checks a device-number clash.
// It stores three position fixes per truck a minute apart and prints the first truck's fixes for a
// one-minute window.
using var app = await AbpApplicationFactory.CreateAsync<TransporterEntityFrameworkCoreModule>(options =>
{
    // Configuration files are looked up in the output directory, not the working directory.
    options.Configuration.BasePath = AppContext.BaseDirectory;
    // The module leaves the database provider to the host; the connection string is read from
    // IConfiguration each time a context is built.
    options.Services.AddDbContext<TransporterDbContext>((sp, db) => db.UseSqlite(
        sp.GetRequiredService<IConfiguration>().GetConnectionString(TransporterDbProperties.ConnectionStringName)));
});
await app.InitializeAsync();
using (var scope = app.ServiceProvider.CreateScope())
{
    var dbContext = scope.ServiceProvider.GetRequiredService<TransporterDbContext>();
    // Opening the connection first keeps it open for the whole scope, so schema creation and every
    // later query share it.
    await dbContext.Database.OpenConnectionAsync();
    await dbContext.Database.EnsureCreatedAsync();

    var trucks = scope.ServiceProvider.GetRequiredService<ITransporterTruckRepository>();
    var truck1 = await trucks.InsertAsync(new TransporterTruck(Guid.NewGuid(), null, "Truck 1", "DEV-001", "Li Wei", "13800000001", 30, null));
    var truck2 = await trucks.InsertAsync(new TransporterTruck(Guid.NewGuid(), null, "Truck 2", "DEV-002", "Wang Fang", "13800000002", 60, null));
    var found = await trucks.GetAsync("DEV-002");
    Console.WriteLine($"DEV-002 is {found.Name}, driven by {found.Driver}");
    // Truck 1 holds DEV-001 and its id differs from truck2.Id, so this prints True.
    Console.WriteLine($"DEV-001 taken by another truck than Truck 2: {await trucks.CheckDeviceNoAsync(truck2.Id, "DEV-001")}");

    var datas = scope.ServiceProvider.GetRequiredService<ITransporterDataRepository>();
    var start = new DateTime(2026, 12, 1, 8, 0, 0);
    for (var i = 0; i < 3; i++)
    {
        foreach (var truck in new[] { truck1, truck2 })
        {
            var time = start.AddMinutes(i);
            // For i = 0, 1, 2 this gives times start, +1 and +2 minutes and longitudes 116.30,
            // 116.31 and 116.32, the same for both trucks.
            await datas.InsertAsync(truck.Id, new TransporterData(Guid.NewGuid(), time, time, truck.DeviceNo, 116.30 + i * 0.01, 39.90, 40, 90, 5, 1, 8, null));
        }
    }
    // Both bounds are inclusive and only truck1's fixes match, so this prints two lines: 08:00 at
    // 116.30 and 08:01 at 116.31.
    foreach (var data in await datas.GetListAsync(truck1.Id, start, start.AddMinutes(1)))
    {
        Console.WriteLine($"{data.DeviceNo} {data.RecordTime:HH:mm} {data.Lng:F2},{data.Lat:F2}");
    }
}
await app.ShutdownAsync();
