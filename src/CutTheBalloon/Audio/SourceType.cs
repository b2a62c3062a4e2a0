namespace CutTheBalloon.Audio
{
    /// <summary>
    /// The game's sounds; each name is its clip's file name under <see cref="Path"/>.
    /// </summary>
    public static class SourceType
    {
        public enum Se
        {
            OK,
            Win,
            Cut,
            ChainBreake,
            Goal,
            Bow,
            Star,
            ON,
            OFF
        }

        public enum BgmEnum
        {
            Main
        }
    }
}
