namespace NorriLix
{
    /// <summary>
    /// Daily runs left and the start of the day they were counted for (0: none played or claimed).
    /// </summary>
    public class DailyMissionProfile : Profile
    {
        public int playLimit;
        public double timeStamp;
    }
}
