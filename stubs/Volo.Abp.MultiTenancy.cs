// Stand-in for the ABP package Volo.Abp.MultiTenancy, which NuGet does not serve here: only the
// members that this project calls.
using System;

namespace Volo.Abp.MultiTenancy
{
    public interface IMultiTenant
    {
        Guid? TenantId { get; }
    }
}
