/*
 * Empty subclass of ScreenPresenterBase that gives HUD screens a shared base type.
 */
using PrimeFramework.URP.Screen;

namespace PrimeFramework.URP.HUD
{
    public class HUD : ScreenPresenterBase
    {
    }
}
