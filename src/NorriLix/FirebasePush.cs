namespace NorriLix
{
    /// <summary>
    /// Push messages through Firebase; the game sends none of its own.
    /// </summary>
    public class FirebasePush : IPush
    {
        public FirebasePush()
        {
        }
    }
}
