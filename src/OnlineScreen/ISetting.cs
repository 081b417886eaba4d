/*
 * A setting is identified only by a read-only string key.
 */
using ExitGames.Client.Photon;
using UnityEngine;

namespace OnlineScreen
{
    public interface ISetting
    {
        string Key { get; }
    }
}
