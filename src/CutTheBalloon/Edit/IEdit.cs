namespace CutTheBalloon.Edit
{
    /// <summary>
    /// The edit manager (stage data save and load buses); no caller needs members through it.
    /// </summary>
    public interface IEdit
    {
    }
}
