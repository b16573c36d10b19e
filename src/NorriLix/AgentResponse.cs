namespace NorriLix
{
    /// <summary>
    /// What an agent answers: whether it worked, and what it brought back.
    /// </summary>
    public class AgentResponse
    {
        public bool succeeded;
        public object payload;
    }
}
