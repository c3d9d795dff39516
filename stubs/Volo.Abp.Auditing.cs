// Stand-in for the ABP package Volo.Abp.Auditing, which NuGet does not serve here: only the
// members that this project calls.
using System;

namespace Volo.Abp.Auditing
{
    public interface IHasCreationTime
    {
        DateTime CreationTime { get; }
    }
}
