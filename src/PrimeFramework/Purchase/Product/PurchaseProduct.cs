namespace PrimeFramework.Purchase.Product
{
    /// <summary>
    /// Positions in the product list: four orb packs, the ad removal, and the restore entry, which
    /// names the ad-removal product again.
    /// </summary>
    public enum PurchaseProduct
    {
        OrbPack1,
        OrbPack2,
        OrbPack3,
        OrbPack4,
        RemoveAd,
        Restore
    }
}
