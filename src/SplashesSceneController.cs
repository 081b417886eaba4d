/*
 * Resets shared state when the splash scene loads: unblocks input, hides the touch joystick,
 * detaches every connected controller from its player, leaves any Photon connection and destroys
 * an existing GameSession. Controller detection is requested once per run through a static flag,
 * and ChangeScene loads nextScene through PhotonNetwork.
 */
using UnityEngine;

public class SplashesSceneController : MonoBehaviour
{
    public string nextScene;
    
    /// <summary>
    /// Static, so it stays false across later visits to this scene.
    /// </summary>
    private static bool _firstInit = true;

    private void Awake()
    {
        GUIState.IsAllInputBlocked = false;
        if (_firstInit)
        {
            // Detecta todos os controles conectados
            PlatformEnvironment.GetConnectedControllerList();

            _firstInit = false; 
        }

        if (Platform.TouchJoystickInput.Instance != null)
        {
            Platform.TouchJoystickInput.SetVisible(false);
        }

        for (int i = 0; i < PlatformEnvironment.GetConnectedControllerList().Count; i++)
        {
            PlatformEnvironment.GetConnectedControllerList()[i].AssociateWithPlayer(-1);
        }

        // Ao voltar pra splash, desconectar do photon
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        GameSession gs = FindObjectOfType<GameSession>();
        if(gs != null)
        {
            Destroy( gs.gameObject );
        }
    }

    public void ChangeScene()
    {
        PhotonNetwork.LoadLevel(nextScene);
    }
}
