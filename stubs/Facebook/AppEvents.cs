// Stand-in for the Facebook SDK for Unity (sign-in): the app event and parameter names the game logs.
namespace Facebook.Unity
{
    public static class AppEventName
    {
        public const string UnlockedAchievement = "unlocked_achievement";
    }

    public static class AppEventParameterName
    {
        public const string Description = "description";
    }
}
