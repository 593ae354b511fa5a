namespace PresentationAid.Lib.Enums
{
    /// <summary>
    /// The settings windows give value i grid row i and skip None, so None stays 0.
    /// </summary>
    public enum GestureCommand
    {
        None = 0,
        JoinedHands,
        Wave,
        SwipeLeft,
        SwipeRight
    }
}
