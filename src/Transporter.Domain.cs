/*
 * Defines the domain layer of a transporter tracking module built on ABP: table names and column
 * limits, the module's dependencies, a settings provider, and entities for position samples, daily
 * truck entries, trips, points, tasks and trucks. TransporterRecord stores tenant and truck with
 * each sample. TransporterData leaves them out and gets its truck id through
 * ITransporterDataRepository on every call. Trucks are found by DeviceNo, and a trip joins a task,
 * a truck and a start point by Guid foreign keys. Every entity is built through a full constructor
 * that assigns its arguments without validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Zalvotia.Ics.Transporter.Infos;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Settings;
using System.Threading.Tasks;

#nullable disable

namespace Zalvotia.Ics.Transporter
{
    /// <summary>
    /// Shared names and limits for the transporter tables; the entities' MaxLength attributes take
    /// the length constants (codes and device numbers, names, remarks).
    /// </summary>
    public static class TransporterDbProperties
    {
        /// <summary>
        /// Name under which this module's connection string is resolved.
        /// </summary>
        public const string ConnectionStringName = "Transporter";
        /// <summary>
        /// Used for device numbers and driver phone numbers, so both columns hold at most 64
        /// characters.
        /// </summary>
        public const int MaxLength_Code = 64;
        /// <summary>
        /// Caps the names of points, tasks and trucks, and driver names, at 256 characters.
        /// </summary>
        public const int MaxLength_Name = 256;
        /// <summary>
        /// Caps every Remark column at 1024 characters.
        /// </summary>
        public const int MaxLength_Text = 1024;
        /// <summary>
        /// Mutable static shared by every reader of this class; assign it at startup, before
        /// anything reads it, so that all tables get the same prefix.
        /// </summary>
        public static string DbTablePrefix { get; set; } = "Ics";
        /// <summary>
        /// Has no initializer, so it is null until a host assigns one.
        /// </summary>
        public static string DbSchema { get; set; }

    }
    /// <summary>
    /// Declares ABP's DDD domain module and the shared transporter module as dependencies, so ABP
    /// initializes them before this module; the class body adds nothing of its own.
    /// </summary>
    [DependsOn(
        typeof(Volo.Abp.Domain.AbpDddDomainModule),
        typeof(TransporterDomainSharedModule))]
    public class TransporterDomainModule : AbpModule
    {

    }
}
namespace Zalvotia.Ics.Transporter.Settings
{
    /// <summary>
    /// ABP discovers setting definition providers and calls Define with a context into which
    /// settings are added; this one adds none.
    /// </summary>
    public class TransporterSettingDefinitionProvider : SettingDefinitionProvider
    {
        public override void Define(ISettingDefinitionContext context)
        {

        }
    }
}
namespace Zalvotia.Ics.Transporter.Records
{
    /// <summary>
    /// Position sample with no tenant or truck fields; the owning truck is passed separately to
    /// ITransporterDataRepository on insert and on query. Compared with TransporterRecord, it has
    /// Accuracy but no altitude, temperature or power.
    /// </summary>
    public class TransporterData : Entity<Guid>, IHasCreationTime
    {
        /// <summary>
        /// Protected setter, so outside code cannot change it after construction, while RecordTime
        /// stays publicly settable.
        /// </summary>
        public DateTime CreationTime { get; protected set; }
        /// <summary>
        /// Kept apart from CreationTime: the constructor takes both, so a sample's own time and its
        /// stored time can differ.
        /// </summary>
        public DateTime RecordTime { get; set; }
        /// <summary>
        /// 设备唯一标识
        /// </summary>
        [Required]
        [MaxLength(TransporterDbProperties.MaxLength_Code)]
        public string DeviceNo { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        [Required]
        public double Lng { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        [Required]
        public double Lat { get; set; }
        /// <summary>
        /// 速度
        /// </summary>
        [Required]
        public double Speed { get; set; }
        /// <summary>
        /// 方向
        /// </summary>
        [Required]
        public int Direction { get; set; }
        /// <summary>
        /// 定位误差
        /// </summary>
        [Required]
        public double Accuracy { get; set; }
        /// <summary>
        /// 数据质量
        /// </summary>
        [Required]
        public int Hdop { get; set; }
        /// <summary>
        /// GPS 星数，根据定位模式有多少颗参与计算
        /// </summary>
        [Required]
        public byte GpsState { get; set; }
        /// <summary>
        /// 任务Id
        /// </summary>
        public Guid? TaskId { get; set; }
        /// <summary>
        /// Protected so that only derived types and the persistence layer's materialization can
        /// create empty instances; other code must use the full constructor.
        /// </summary>
        protected TransporterData()
        {
        }
        /// <summary>
        /// Copies each argument into its property with no checks. A null deviceNo or an
        /// out-of-range coordinate is accepted here, because [Required] and MaxLength apply only
        /// where validation or the database mapping reads them. On non-nullable value types
        /// [Required] adds nothing, since they always hold a value. Note that lng comes before lat.
        /// </summary>
        public TransporterData(Guid id, DateTime creationTime, DateTime recordTime, string deviceNo, double lng, double lat, double speed, int direction, double accuracy, int hdop, byte gpsState, Guid? taskId) : base(id)
        {
            CreationTime = creationTime;
            RecordTime = recordTime;
            DeviceNo = deviceNo;
            Lng = lng;
            Lat = lat;
            GpsState = gpsState;
            Hdop = hdop;
            Direction = direction;
            Speed = speed;
            Accuracy = accuracy;
            TaskId = taskId;
        }
    }
    /// <summary>
    /// Links a truck to a day within a tenant and holds only the ids and the date. Nothing
    /// truncates Day, so it keeps whatever time of day the caller passes.
    /// </summary>
    public class TransporterDialy : Entity<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; protected set; }
        public Guid TruckId { get; set; }
        public DateTime Day { get; set; }

        protected TransporterDialy()
        {

        }
        public TransporterDialy(Guid id, Guid? tenantId, Guid truckId, DateTime day) : base(id)
        {
            TenantId = tenantId;
            TruckId = truckId;
            Day = day;
        }
    }
    /// <summary>
    /// Tenant-scoped position sample that stores its truck directly, along with altitude,
    /// temperature and power readings. TenantId and TruckId have protected setters, so they are
    /// fixed at construction.
    /// </summary>
    public class TransporterRecord : Entity<Guid>, IHasCreationTime, IMultiTenant
    {
        public Guid? TenantId { get; protected set; }
        public Guid TruckId { get; protected set; }
        public DateTime CreationTime { get; protected set; }
        public DateTime RecordTime { get; set; }
        /// <summary>
        /// 设备唯一标识
        /// </summary>
        [Required]
        [MaxLength(TransporterDbProperties.MaxLength_Code)]
        public string DeviceNo { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        [Required]
        public double Lng { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        [Required]
        public double Lat { get; set; }
        /// <summary>
        /// 海拔高度
        /// </summary>
        [Required]
        public double Altitude { get; set; }
        /// <summary>
        /// GPS 星数，根据定位模式有多少颗参与计算
        /// </summary>
        [Required]
        public byte GpsState { get; set; }
        /// <summary>
        /// 数据质量 HDOP，值越低精度越高
        /// </summary>
        [Required]
        public int Hdop { get; set; }
        /// <summary>
        /// 方向，航向角
        /// </summary>
        [Required]
        public int Direction { get; set; }
        /// <summary>
        /// 速度
        /// </summary>
        [Required]
        public double Speed { get; set; }
        /// <summary>
        /// 设备温度 
        /// </summary>
        [Required]
        public double Temperature { get; set; }
        /// <summary>
        /// 设备电量
        /// </summary>
        [Required]
        public byte Power { get; set; }
        /// <summary>
        /// 任务Id
        /// </summary>
        public Guid? TaskId { get; set; }
        /// <summary>
        /// As with TransporterData, this constructor is left for materialization only.
        /// </summary>
        protected TransporterRecord()
        {
        }
        /// <summary>
        /// Passes id to the base and assigns the other fifteen arguments without validation. Here
        /// gpsState and hdop come before direction and speed, unlike TransporterData's constructor,
        /// so positional calls must follow this exact signature.
        /// </summary>
        public TransporterRecord(Guid id, Guid? tenantId, Guid truckId, DateTime creationTime, DateTime recordTime, string deviceNo, double lng, double lat, double altitude, byte gpsState, int hdop, int direction, double speed, double temperature, byte power, Guid? taskId) : base(id)
        {
            TenantId = tenantId;
            TruckId = truckId;
            CreationTime = creationTime;
            RecordTime = recordTime;
            DeviceNo = deviceNo;
            Lng = lng;
            Lat = lat;
            Altitude = altitude;
            GpsState = gpsState;
            Hdop = hdop;
            Direction = direction;
            Speed = speed;
            Temperature = temperature;
            Power = power;
            TaskId = taskId;
        }
    }
    /// <summary>
    /// One run of a truck under a task, starting at a point. TaskId, TruckId and PointId are
    /// non-nullable, so every trip references all three, and each [ForeignKey] names the Id
    /// property behind its navigation. EndTime and the end coordinates are non-nullable too, so an
    /// unfinished trip still stores values there, and IsEnd is the field in this type that tells
    /// the two states apart.
    /// </summary>
    public class TransporterTrip : Entity<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; protected set; }
        /// <summary>
        /// 任务Id
        /// </summary>
        public Guid TaskId { get; set; }
        /// <summary>
        /// 任务
        /// </summary>
        [ForeignKey("TaskId")]
        public TransporterTask Task { get; protected set; }
        /// <summary>
        /// 设备Id
        /// </summary>
        public Guid TruckId { get; protected set; }
        /// <summary>
        /// 设备
        /// </summary>
        [ForeignKey("TruckId")]
        public TransporterTruck Truck { get; protected set; }
        /// <summary>
        /// 设备唯一标识
        /// </summary>
        [Required]
        [MaxLength(TransporterDbProperties.MaxLength_Code)]
        public string DeviceNo { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 开始时间站点Id
        /// </summary>
        public Guid PointId { get; set; }
        /// <summary>
        /// 开始时间站点
        /// </summary>
        [ForeignKey("PointId")]
        public TransporterPoint Point { get; protected set; }
        /// <summary>
        /// 开始时间位置 经度
        /// </summary>
        [Required]
        public double StartLng { get; set; }
        /// <summary>
        /// 开始时间位置 纬度
        /// </summary>
        [Required]
        public double StartLat { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 结束时间位置 经度
        /// </summary>
        [Required]
        public double EndLng { get; set; }
        /// <summary>
        /// 结束时间位置 纬度
        /// </summary>
        [Required]
        public double EndLat { get; set; }
        /// <summary>
        /// 是否结束
        /// </summary>
        public bool IsEnd { get; set; }
        protected TransporterTrip()
        {
        }
        /// <summary>
        /// Takes start and end data together, so the caller must supply EndTime, end coordinates
        /// and isEnd even when a trip begins. Afterwards TaskId and PointId can still be changed,
        /// but TruckId cannot.
        /// </summary>
        public TransporterTrip(Guid id, Guid? tenantId, Guid taskId, Guid truckId, string deviceNo, DateTime startTime, Guid pointId, double startLng, double startLat, DateTime endTime, double endLng, double endLat, bool isEnd) : base(id)
        {
            TenantId = tenantId;
            TaskId = taskId;
            TruckId = truckId;
            DeviceNo = deviceNo;
            StartTime = startTime;
            PointId = pointId;
            StartLng = startLng;
            StartLat = startLat;
            EndTime = endTime;
            EndLng = endLng;
            EndLat = endLat;
            IsEnd = isEnd;
        }
    }
    /// <summary>
    /// Not derived from IRepository: it exposes only an insert and a time-range list, each keyed by
    /// truckId. Since TransporterData stores no truck id, that argument is the only link between a
    /// sample and its truck.
    /// </summary>
    public interface ITransporterDataRepository
    {
        /// <summary>
        /// The truck id travels beside the entity, not inside it; reading the sample back requires
        /// passing the same id to GetListAsync.
        /// </summary>
        Task<TransporterData> InsertAsync(Guid truckId,TransporterData entity);
        /// <summary>
        /// Lists one truck's samples for the time window given by startTime and endTime.
        /// </summary>
        Task<List<TransporterData>> GetListAsync(Guid truckId,DateTime startTime, DateTime endTime);
    }
}
namespace Zalvotia.Ics.Transporter.Infos
{
    /// <summary>
    /// Named circular site given by Lat, Lng and Radius; trips reference it through PointId.
    /// FullAuditedEntity adds fields for creation, modification and soft-delete auditing.
    /// </summary>
    public class TransporterPoint : FullAuditedEntity<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; protected set; }
        /// <summary>
        /// 站点名称
        /// </summary>
        [Required]
        [MaxLength(TransporterDbProperties.MaxLength_Name)]
        public string Name { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        [Required]
        public double Lat { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        [Required]
        public double Lng { get; set; }
        /// <summary>
        /// 半径
        /// </summary>
        [Required]
        public double Radius { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(TransporterDbProperties.MaxLength_Text)]
        public string Remark { get; set; }
        protected TransporterPoint()
        {
        }
        /// <summary>
        /// Here lat comes before lng, the reverse of the sample and trip constructors, so
        /// positional arguments must not be copied across between them.
        /// </summary>
        public TransporterPoint(Guid id, Guid? tenantId, string name, double lat, double lng, double radius, string remark) : base(id)
        {
            TenantId = tenantId;
            Name = name;
            Lat = lat;
            Lng = lng;
            Radius = radius;
            Remark = remark;
        }
    }
    /// <summary>
    /// Task with a window from StartTime to EndTime and a circular area centred on Lat and Lng with
    /// radius Radius. Trips must reference a task through TaskId, while samples may carry a null
    /// TaskId.
    /// </summary>
    public class TransporterTask : FullAuditedEntity<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; protected set; }
        /// <summary>
        /// 任务名称
        /// </summary>
        [Required]
        [MaxLength(TransporterDbProperties.MaxLength_Name)]
        public string Name { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        [Required]
        public DateTime StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [Required]
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        [Required]
        public double Lat { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        [Required]
        public double Lng { get; set; }
        /// <summary>
        /// 半径
        /// </summary>
        [Required]
        public double Radius { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(TransporterDbProperties.MaxLength_Text)]
        public string Remark { get; set; }
        protected TransporterTask()
        {
        }
        /// <summary>
        /// Stores values as given, without checking that startTime precedes endTime or that radius
        /// is positive; lat again comes before lng.
        /// </summary>
        public TransporterTask(Guid id, Guid? tenantId, string name, DateTime startTime, DateTime endTime, double lat, double lng, double radius, string remark) : base(id)
        {
            TenantId = tenantId;
            Name = name;
            StartTime = startTime;
            EndTime = endTime;
            Lat = lat;
            Lng = lng;
            Radius = radius;
            Remark = remark;
        }
    }
    /// <summary>
    /// Configured truck, identified by DeviceNo, the same 64-character code that samples and trips
    /// record.
    /// </summary>
    public class TransporterTruck : FullAuditedEntity<Guid>, IMultiTenant
    {
        public Guid? TenantId { get; protected set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        [Required]
        [MaxLength(TransporterDbProperties.MaxLength_Name)]
        public string Name { get; set; }
        /// <summary>
        /// 设备唯一标识
        /// </summary>
        [Required]
        [MaxLength(TransporterDbProperties.MaxLength_Code)]
        public string DeviceNo { get; set; }
        /// <summary>
        /// 司机
        /// </summary>
        [MaxLength(TransporterDbProperties.MaxLength_Name)]
        public string Driver { get; set; }
        /// <summary>
        /// 司机电话
        /// </summary>
        [MaxLength(TransporterDbProperties.MaxLength_Code)]
        public string DriverPhone { get; set; }
        /// <summary>
        /// 数据收集时间（单位：秒）
        /// </summary>
        public int DataTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(TransporterDbProperties.MaxLength_Text)]
        public string Remark { get; set; }
        protected TransporterTruck()
        {
        }
        /// <summary>
        /// DataTime is an int number of seconds, and zero or negative values pass through
        /// unchanged. Driver, DriverPhone and Remark may be null, since they carry no [Required].
        /// </summary>
        public TransporterTruck(Guid id, Guid? tenantId, string name, string deviceNo, string driver, string driverPhone, int dataTime, string remark) : base(id)
        {
            TenantId = tenantId;
            Name = name;
            DeviceNo = deviceNo;
            Driver = driver;
            DriverPhone = driverPhone;
            DataTime = dataTime;
            Remark = remark;
        }
    }
    /// <summary>
    /// Extends the generic ABP repository with operations keyed by device number, the identifier
    /// that samples carry.
    /// </summary>
    public interface ITransporterTruckRepository : IRepository<TransporterTruck, Guid>
    {
        /// <summary>
        /// Overload that finds a truck by its device number instead of its Guid id.
        /// </summary>
        Task<TransporterTruck> GetAsync(string deviceNo);
        /// <summary>
        /// Takes a device number, so the cache entries it clears are addressed by that number, not
        /// by the truck's Guid.
        /// </summary>
        Task RemoveCacheAsync(string deviceNo);
        Task<bool> CheckDeviceNoAsync(Guid id, string deviceNo);
    }
}
