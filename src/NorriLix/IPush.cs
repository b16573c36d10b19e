namespace NorriLix
{
    /// <summary>
    /// A push-message service.
    /// </summary>
    public interface IPush
    {
    }
}
