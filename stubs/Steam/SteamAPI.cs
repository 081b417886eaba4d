// Stand-in for the game's Steam sign-in wrapper (the global SteamAPI that PhotonManager asks for a
// session ticket and the user's Steam id). A plain stand-in: no Steam client runs here, so no one is
// signed in: the ticket is empty and the id is 0.
public static class SteamAPI
{
    /// <summary>The session ticket of the signed-in user: always empty (no one is signed in).</summary>
    public static string GetTicket()
    {
        return string.Empty;
    }

    /// <summary>The Steam id of the signed-in user: always 0 (no one is signed in).</summary>
    public static ulong GetSteamID()
    {
        return 0UL;
    }
}
