/*
 * Maps the transporter entities to EF Core tables and provides two repositories over that context.
 * The truck repository finds trucks by device number through an IMemoryCache. The data repository
 * links each position fix to a truck through a shadow column. Every insert and update saves at
 * once. The module registers the cache and both repositories, and the host must register
 * TransporterDbContext itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;
using Zalvotia.Ics.Transporter.Infos;
using Zalvotia.Ics.Transporter.Records;

#nullable disable

namespace Zalvotia.Ics.Transporter.EntityFrameworkCore
{
    /// <summary>
    /// The transporter tables; the host picks the database provider when it registers the context.
    /// </summary>
    public class TransporterDbContext : DbContext
    {
        /// <summary>
        /// There are seven sets; OnModelCreating renames the table of each mapped type.
        /// </summary>
        public DbSet<TransporterData> TransporterDatas { get; set; }
        public DbSet<TransporterDialy> TransporterDialies { get; set; }
        public DbSet<TransporterRecord> TransporterRecords { get; set; }
        public DbSet<TransporterTrip> TransporterTrips { get; set; }
        public DbSet<TransporterPoint> TransporterPoints { get; set; }
        public DbSet<TransporterTask> TransporterTasks { get; set; }
        public DbSet<TransporterTruck> TransporterTrucks { get; set; }

        public TransporterDbContext(DbContextOptions<TransporterDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The base call comes first, so the naming loop below also reaches the types it
            // configures.
            base.OnModelCreating(modelBuilder);
            // TransporterData has no truck id of its own; the repository keeps it in this column.
            modelBuilder.Entity<TransporterData>().Property<Guid>(TransporterDataRepository.TruckIdColumn);
            // The name is the prefix plus the CLR class name, so the prefix "Test" gives
            // "TestTransporterTruck". EF Core reads this once while it builds the model and then
            // caches the model. A later change to the prefix therefore only takes effect in a
            // freshly built model.
            foreach (var entityType in modelBuilder.Model.GetEntityTypes())
            {
                entityType.SetTableName(TransporterDbProperties.DbTablePrefix + entityType.ClrType.Name);
                entityType.SetSchema(TransporterDbProperties.DbSchema);
            }
        }
    }
    /// <summary>
    /// Trucks that were found by device number stay in the memory cache until RemoveCacheAsync;
    /// a device number with no truck is not cached, so a truck registered later is found.
    /// </summary>
    public class TransporterTruckRepository : ITransporterTruckRepository
    {
        /// <summary>
        /// The prefix keeps these entries apart from other users of the shared cache.
        /// </summary>
        private const string CacheKeyPrefix = "TransporterTruck:";
        private readonly TransporterDbContext _dbContext;
        private readonly IMemoryCache _cache;

        /// <summary>
        /// AddMemoryCache registers the cache as a singleton, so entries outlive this transient
        /// repository and its scope.
        /// </summary>
        public TransporterTruckRepository(TransporterDbContext dbContext, IMemoryCache cache)
        {
            _dbContext = dbContext;
            _cache = cache;
        }

        public async Task<TransporterTruck> InsertAsync(TransporterTruck entity)
        {
            _dbContext.TransporterTrucks.Add(entity);
            await _dbContext.SaveChangesAsync();
            return entity;
        }

        public async Task<TransporterTruck> UpdateAsync(TransporterTruck entity)
        {
            // The cache is left alone. A caller that changes DeviceNo must call RemoveCacheAsync
            // for the old number, or GetAsync keeps returning this truck for it.
            _dbContext.TransporterTrucks.Update(entity);
            await _dbContext.SaveChangesAsync();
            return entity;
        }

        public async Task<TransporterTruck> GetAsync(string deviceNo)
        {
            if (_cache.TryGetValue(CacheKeyPrefix + deviceNo, out TransporterTruck truck))
            {
                return truck;
            }
            // AsNoTracking keeps the cached instance detached from this context. The entry has no
            // expiry, so it keeps the values read here.
            truck = await _dbContext.TransporterTrucks.AsNoTracking().FirstOrDefaultAsync(t => t.DeviceNo == deviceNo);
            if (truck != null)
            {
                _cache.Set(CacheKeyPrefix + deviceNo, truck);
            }
            return truck;
        }

        public Task RemoveCacheAsync(string deviceNo)
        {
            _cache.Remove(CacheKeyPrefix + deviceNo);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns true only when a truck with a different id already has the number. Passing a new
        /// Guid checks a truck not yet saved; passing a truck's own id ignores that truck. This
        /// check reads the database and not the cache.
        /// </summary>
        public Task<bool> CheckDeviceNoAsync(Guid id, string deviceNo)
        {
            return _dbContext.TransporterTrucks.AnyAsync(t => t.Id != id && t.DeviceNo == deviceNo);
        }
    }
    public class TransporterDataRepository : ITransporterDataRepository
    {
        /// <summary>
        /// This is the name of the shadow property that the context declares and that both methods
        /// below read and write.
        /// </summary>
        public const string TruckIdColumn = "TruckId";
        private readonly TransporterDbContext _dbContext;

        public TransporterDataRepository(TransporterDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<TransporterData> InsertAsync(Guid truckId, TransporterData entity)
        {
            // Add returns the entry, and the shadow value is set on it before SaveChangesAsync so
            // the truck id is written with the row.
            _dbContext.TransporterDatas.Add(entity).Property(TruckIdColumn).CurrentValue = truckId;
            await _dbContext.SaveChangesAsync();
            return entity;
        }

        /// <summary>
        /// Both bounds are inclusive; the fixes come in RecordTime order.
        /// </summary>
        public Task<List<TransporterData>> GetListAsync(Guid truckId, DateTime startTime, DateTime endTime)
        {
            // The shadow-property filter is translated to SQL. AsNoTracking returns new instances,
            // not the tracked objects that InsertAsync added.
            return _dbContext.TransporterDatas.AsNoTracking()
                .Where(d => EF.Property<Guid>(d, TruckIdColumn) == truckId && d.RecordTime >= startTime && d.RecordTime <= endTime)
                .OrderBy(d => d.RecordTime)
                .ToListAsync();
        }
    }
    /// <summary>
    /// Registers the repositories and the cache; the host registers TransporterDbContext with the
    /// database provider of its choice.
    /// </summary>
    [DependsOn(typeof(TransporterDomainModule))]
    public class TransporterEntityFrameworkCoreModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            // The truck repository needs IMemoryCache.
            context.Services.AddMemoryCache();
            context.Services.AddTransient<ITransporterTruckRepository, TransporterTruckRepository>();
            context.Services.AddTransient<ITransporterDataRepository, TransporterDataRepository>();
        }
    }
}
