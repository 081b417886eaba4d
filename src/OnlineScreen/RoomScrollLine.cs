/*
 * Shows one room in the lobby's room list and opens that room's info view when clicked.
 */
using UnityEngine;
namespace OnlineScreen
{
public class RoomScrollLine : MonoBehaviour
{
    private Data m_roomData;

    [SerializeField]
    tk2dTextMesh m_nameTxt;

    [SerializeField]
    tk2dBaseSprite m_privateIcon;

    [SerializeField]
    tk2dTextMesh m_roomCountTxt;
    


    //----------------------------------------------------------
    // RoomCountHolderで呼ばれるルーム情報で初期化する。
    //----------------------------------------------------------
    public void Initialize(Data aRoomData)
    {
        m_roomData = aRoomData;

        // The private icon shows only when m_private is exactly 1.
        m_privateIcon.gameObject.SetActive(m_roomData.m_private == 1);

        m_nameTxt.text = m_roomData.m_name;

        // The player count comes from the room's "NumPlayers" custom property, which must hold a
        // boxed int for the cast to succeed; a room without that property shows 0.
        if(m_roomData.RoomInfo.customProperties.ContainsKey("NumPlayers"))
        {
            m_roomCountTxt.text = ((int)m_roomData.RoomInfo.customProperties["NumPlayers"]).ToString();
        }
        else
        {
            m_roomCountTxt.text = "0";
        }
    }

    //----------------------------------------------------------
    /// <summary>
    /// スクロールラインのボタンをクリックされた時、部屋情報画面に移行させる。
    /// </summary>
    void OnScrollClick()
    {
        AudioPlayerMenus.Instance.PlaySelectedSfx();

        // ちゃんと情報をいれてから部屋情報画面に移行させる。
        LobbyGUI.Instance.EnterInRoomInfo(m_roomData);
    }
}
}
