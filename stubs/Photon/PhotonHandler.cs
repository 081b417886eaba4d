// Stand-in for Photon PUN's PhotonHandler: the hidden, scene-surviving MonoBehaviour ("PhotonMono")
// whose Update runs PUN each frame: it delivers the queued server replies and callbacks and
// synchronizes the PhotonViews.
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
    private void Update()
    {
        PunServer.Update();
    }

    private void OnLevelWasLoaded(int level)
    {
        PunServer.LevelLoaded();
    }
}
