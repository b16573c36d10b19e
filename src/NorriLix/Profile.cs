namespace NorriLix
{
    /// <summary>
    /// A saved set of player fields; Local keeps and saves each one under its type name.
    /// </summary>
    public class Profile : KatsuObject
    {
    }
}
