/*
 * Byte-sized authentication type codes: 0 to 2 for the named types, and None as 255.
 */
namespace ExitGames.Client.Photon.Chat
{
	public enum CustomAuthenticationType : byte
	{
		Custom = 0,
		Steam = 1,
		Facebook = 2,
		None = byte.MaxValue
	}
}
