// Stand-in for the ABP package Volo.Abp.Settings, which NuGet does not serve here: only the
// members that this project calls.
namespace Volo.Abp.Settings
{
    public interface ISettingDefinitionContext
    {
    }
    public abstract class SettingDefinitionProvider
    {
        public abstract void Define(ISettingDefinitionContext context);
    }
}
