/*
 * Resource folder paths for background music and sound effects, visible only inside the assembly.
 */
namespace CutTheBalloon.Audio
{
    public class Path
    {
        internal const string BGM = "Sounds/BGM";
        internal const string SE = "Sounds/SE";
    }
}
