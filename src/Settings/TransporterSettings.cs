/*
 * Names the setting group used for transporter settings.
 */
namespace Zalvotia.Ics.Transporter.Settings
{
    public static class TransporterSettings
    {
        public const string GroupName = "Transporter";
    }
}
