/*
 * Holds maintenance constants: a URL and a key prefix string.
 */
namespace AutoyaFramework.Settings.Maintenance
{
	public class MaintenanceSettings 
	{
		public const string MAINTENANCE_URL = "http://google.com";
		public const string MAINTENANCE_PREFIX = "maintenance_";
	}
}
