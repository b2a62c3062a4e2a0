using PrimeFramework.Ads.Networks.Vendors;

namespace PrimeFramework.Ads.Networks
{
    /// <summary>
    /// One ad network the distributor draws by its weight.
    /// </summary>
    public interface IAdNetwork : IAdDisplay, IAdNetworkPropotion
    {
    }

    /// <summary>
    /// The network's weight in the distributor's draw.
    /// </summary>
    public interface IAdNetworkPropotion
    {
        int Percentage { get; set; }
    }

    /// <summary>
    /// A network that takes the AppLovin vendor wrapper when its hook runs.
    /// </summary>
    public interface IAppLovinNetworkInitializer
    {
        void Initialize(AppLovinAd appLovinAd);
    }
}
