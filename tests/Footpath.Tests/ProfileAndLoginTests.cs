using NorriLix;
using Xunit;

/// <summary>The profile kept locally: saved to PlayerPrefs, reset to its defaults in place, loaded back.</summary>
public class ProfileAndLoginTests
{
    public ProfileAndLoginTests() => GameHost.Reset();

    // Saved locally, a profile comes back from PlayerPrefs; a reset puts the defaults (a valid
    // current character) into the same live object.
    [Fact]
    public void TheProfileRoundTripsThroughPlayerPrefs()
    {
        GameHost.LoginAsGuest();
        var player = Local.GetProfile<PlayerProfile>();
        player.money = 777;
        Local.SaveProfile();
        Local.ResetProfile();
        Assert.Same(player, Local.GetProfile<PlayerProfile>());
        Assert.Equal(0, player.money);
        Assert.False(string.IsNullOrEmpty(player.characterIDCurrent));
        Local.Init();
        Assert.Equal(777, Local.GetProfile<PlayerProfile>().money);
    }
}
