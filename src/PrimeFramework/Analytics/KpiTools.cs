/*
 * Analytics hooker whose Hook override does nothing with the objects it receives.
 */
using PrimeFramework.Hook;

namespace PrimeFramework.Analytics
{
    /// <summary>
    /// 分析ツールのフック.
    /// </summary>
    public class KpiTools : Hooker
    {
        public override void Hook(object present, object baseManager)
        {
        }
    }
}
