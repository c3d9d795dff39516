/*
 * Tests the module by starting an ABP application over a private in-memory SQLite database in each
 * test. The tests cover module dependencies, truck lookup and its cache, the device-number clash
 * check, and loading a trip's navigations. They also cover the table prefix, and storing and
 * listing position fixes. StartAsync must open the connection before creating the schema, because
 * an in-memory SQLite database lives only while its connection is open.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Domain;
using Volo.Abp.Modularity;
using Xunit;
using Zalvotia.Ics.Transporter.EntityFrameworkCore;
using Zalvotia.Ics.Transporter.Infos;
using Zalvotia.Ics.Transporter.Records;

namespace Zalvotia.Ics.Transporter.Tests
{
    public class TransporterTests
    {
        private static async Task<IAbpApplicationWithInternalServiceProvider> StartAsync()
        {
            var app = await AbpApplicationFactory.CreateAsync<TransporterEntityFrameworkCoreModule>(options =>
            {
                // Sets the telemetry configuration key to false for the test run.
                options.Configuration.CommandLineArgs = new[] { "--Abp:Telemetry:IsEnabled=false" };
                options.Services.AddDbContext<TransporterDbContext>(db => db.UseSqlite("Data Source=:memory:"));
            });
            await app.InitializeAsync();
            // The context is resolved from the root provider. Repositories resolved there later
            // get this same context and its open connection.
            var dbContext = app.ServiceProvider.GetRequiredService<TransporterDbContext>();
            await dbContext.Database.OpenConnectionAsync();
            await dbContext.Database.EnsureCreatedAsync();
            return app;
        }

        private static TransporterTruck NewTruck(string deviceNo)
        {
            // The name is "Truck " plus the device number, which the trip test checks as "Truck
            // A".
            return new TransporterTruck(Guid.NewGuid(), null, "Truck " + deviceNo, deviceNo, "Driver", "123", 30, null);
        }

        [Fact]
        public async Task Domain_module_starts_with_its_dependencies()
        {
            using var app = await AbpApplicationFactory.CreateAsync<TransporterDomainModule>(options =>
                options.Configuration.CommandLineArgs = new[] { "--Abp:Telemetry:IsEnabled=false" });
            await app.InitializeAsync();
            // The asserts hold only if the dependency chain from TransporterDomainModule reaches
            // both the shared module and the DDD module.
            var modules = app.ServiceProvider.GetRequiredService<IModuleContainer>().Modules.Select(m => m.Type).ToList();
            Assert.Contains(typeof(TransporterDomainModule), modules);
            Assert.Contains(typeof(TransporterDomainSharedModule), modules);
            Assert.Contains(typeof(AbpDddDomainModule), modules);
            await app.ShutdownAsync();
        }

        [Fact]
        public async Task Truck_is_resolved_by_device_number_and_unknown_number_gives_null()
        {
            using var app = await StartAsync();
            var trucks = app.ServiceProvider.GetRequiredService<ITransporterTruckRepository>();
            await trucks.InsertAsync(NewTruck("A"));
            var truck = await trucks.InsertAsync(NewTruck("B"));

            // Truck A is also stored, so the lookup must pick B out of two rows.
            Assert.Equal(truck.Id, (await trucks.GetAsync("B")).Id);
            // No truck has C, so the result is null and nothing is cached.
            Assert.Null(await trucks.GetAsync("C"));
        }

        [Fact]
        public async Task Changed_device_number_is_served_from_cache_until_removed()
        {
            using var app = await StartAsync();
            var trucks = app.ServiceProvider.GetRequiredService<ITransporterTruckRepository>();
            var truck = await trucks.InsertAsync(NewTruck("A"));
            // This lookup caches the truck under "A", and the update below changes only the
            // database.
            await trucks.GetAsync("A");
            truck.DeviceNo = "B";
            await trucks.UpdateAsync(truck);

            // The stale cache entry still answers for "A" after the number changed.
            Assert.Equal(truck.Id, (await trucks.GetAsync("A")).Id);
            await trucks.RemoveCacheAsync("A");
            // Once the entry is removed, the database has no truck with "A".
            Assert.Null(await trucks.GetAsync("A"));
            Assert.Equal(truck.Id, (await trucks.GetAsync("B")).Id);
        }

        [Fact]
        public async Task Device_number_clashes_only_with_another_truck()
        {
            using var app = await StartAsync();
            var trucks = app.ServiceProvider.GetRequiredService<ITransporterTruckRepository>();
            var truck = await trucks.InsertAsync(NewTruck("A"));

            // A fresh id stands for a new truck, so the saved truck's "A" counts as a clash.
            Assert.True(await trucks.CheckDeviceNoAsync(Guid.NewGuid(), "A"));
            Assert.False(await trucks.CheckDeviceNoAsync(truck.Id, "A"));
        }

        [Fact]
        public async Task Trip_loads_its_task_truck_and_start_point()
        {
            using var app = await StartAsync();
            var dbContext = app.ServiceProvider.GetRequiredService<TransporterDbContext>();
            var time = new DateTime(2026, 12, 1, 8, 0, 0);
            var task = new TransporterTask(Guid.NewGuid(), null, "Task", time, time.AddHours(8), 39.9, 116.3, 500, null);
            var point = new TransporterPoint(Guid.NewGuid(), null, "Point", 39.9, 116.3, 100, null);
            var truck = NewTruck("A");
            // All four rows are saved in one SaveChangesAsync, and EF Core orders the inserts by
            // their foreign keys.
            dbContext.AddRange(task, point, truck, new TransporterTrip(Guid.NewGuid(), null, task.Id, truck.Id, "A", time, point.Id, 116.3, 39.9, time, 116.3, 39.9, false));
            await dbContext.SaveChangesAsync();
            // Clearing the tracker makes the Include calls load from the database rather than link
            // up entities that are still tracked.
            dbContext.ChangeTracker.Clear();

            var trip = await dbContext.TransporterTrips.Include(t => t.Task).Include(t => t.Truck).Include(t => t.Point).SingleAsync();
            Assert.Equal("Task", trip.Task.Name);
            Assert.Equal("Truck A", trip.Truck.Name);
            Assert.Equal("Point", trip.Point.Name);
        }

        [Fact]
        public void Table_prefix_set_before_the_model_is_built_is_on_every_table()
        {
            var prefix = TransporterDbProperties.DbTablePrefix;
            // The prefix is static and is restored in finally so other tests keep the original.
            TransporterDbProperties.DbTablePrefix = "Test";
            try
            {
                // With service-provider caching off, a new model is built with the changed prefix
                // instead of reusing the cached one.
                var options = new DbContextOptionsBuilder<TransporterDbContext>().UseSqlite("Data Source=:memory:").EnableServiceProviderCaching(false).Options;
                using var dbContext = new TransporterDbContext(options);
                var entityTypes = dbContext.Model.GetEntityTypes().ToList();
                // The seven DbSets account for every entity type, so no other type is mapped.
                Assert.Equal(7, entityTypes.Count);
                Assert.All(entityTypes, e => Assert.Equal("Test" + e.ClrType.Name, e.GetTableName()));
            }
            finally
            {
                TransporterDbProperties.DbTablePrefix = prefix;
            }
        }

        [Fact]
        public async Task Fix_is_stored_and_read_back_with_every_field()
        {
            using var app = await StartAsync();
            var datas = app.ServiceProvider.GetRequiredService<ITransporterDataRepository>();
            var truckId = Guid.NewGuid();
            var taskId = Guid.NewGuid();
            // The two timestamps differ by five seconds, so a mix-up between the two time fields
            // fails the tuple comparison.
            var fix = new TransporterData(Guid.NewGuid(), new DateTime(2026, 12, 1, 8, 0, 5), new DateTime(2026, 12, 1, 8, 0, 0), "A", 116.3, 39.9, 42.5, 270, 3.5, 2, 9, taskId);
            await datas.InsertAsync(truckId, fix);

            // Using the same time for both bounds only matches because both bounds are inclusive.
            var read = Assert.Single(await datas.GetListAsync(truckId, fix.RecordTime, fix.RecordTime));
            Assert.NotSame(fix, read);
            Assert.Equal(
                (fix.Id, fix.CreationTime, fix.RecordTime, "A", 116.3, 39.9, 42.5, 270, 3.5, 2, (byte)9, (Guid?)taskId),
                (read.Id, read.CreationTime, read.RecordTime, read.DeviceNo, read.Lng, read.Lat, read.Speed, read.Direction, read.Accuracy, read.Hdop, read.GpsState, read.TaskId));
        }

        [Fact]
        public async Task Fixes_are_listed_for_the_truck_within_inclusive_bounds_in_time_order()
        {
            using var app = await StartAsync();
            var datas = app.ServiceProvider.GetRequiredService<ITransporterDataRepository>();
            var truckId = Guid.NewGuid();
            var start = new DateTime(2026, 12, 1, 8, 0, 0);
            // The minutes are out of order, with one just before and one just after the window.
            // For the window 0 to 3, the expected result is 0, 2 and 3 in that order.
            foreach (var minute in new[] { 3, -1, 0, 2, 4 })
            {
                var time = start.AddMinutes(minute);
                await datas.InsertAsync(truckId, new TransporterData(Guid.NewGuid(), time, time, "A", 116.3, 39.9, 40, 90, 5, 1, 8, null));
            }
            // This fix belongs to another truck and falls inside the window, so it must be
            // excluded by truck id.
            await datas.InsertAsync(Guid.NewGuid(), new TransporterData(Guid.NewGuid(), start, start.AddMinutes(1), "B", 116.3, 39.9, 40, 90, 5, 1, 8, null));

            var times = (await datas.GetListAsync(truckId, start, start.AddMinutes(3))).Select(d => d.RecordTime);
            Assert.Equal(new[] { start, start.AddMinutes(2), start.AddMinutes(3) }, times);
        }
    }
}
