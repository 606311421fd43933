namespace ObdaDor.Onryo.Engine.Status
{
    /// <summary>
    /// This class has no state or behavior yet.
    /// </summary>
    public class PlayHistoryWindow
    {
        public PlayHistoryWindow()
        {
        }
    }
}
