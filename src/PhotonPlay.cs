using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlay : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Resumes Photon message processing paused through ReceiveMessageQueue.
    /// </summary>
    static public void StartNetworkTraffic()
    {
        PhotonNetwork.isMessageQueueRunning = true;
    }
    
    /// <summary>
    /// Allows every character in all cases.
    /// </summary>
    static public bool CanChooseCharacter(int characterIndex)
    {
        if (PhotonNetwork.offlineMode || PhotonNetwork.room == null) return true;
        return true;
    }
    
    // Disponibiliza o personagem e player selecionados para outros jogadores
    // chave e valor em string, por exemplo, para chave s0 (slot) será
    // salvo o valor de playerIndex que representa o personagem selecionado.
    static public void SetSelectedCharacter(int slot, int playerIndex)
    {
        // Only the key of the chosen slot is written, so the other slots keep
        // their current values.
        Hashtable characters = new Hashtable();
        
        // Apenas o slot selecionado é gravado, para não sobrescrever
        // os slots escolhidos pelos outros jogadores.
        if (slot == 0) characters.Add("s0", playerIndex);
        if (slot == 1) characters.Add("s1", playerIndex);
        if (slot == 2) characters.Add("s2", playerIndex);
        if (slot == 3) characters.Add("s3", playerIndex);
        
        PhotonNetwork.room.SetCustomProperties(characters);
    }
}
