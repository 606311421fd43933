namespace ObdaDor.Onryo.Engine.Status
{
    /// <summary>
    /// This class has no state or behavior.
    /// </summary>
    public class PlayHistoryWindow
    {
        public PlayHistoryWindow()
        {
        }
    }
}
