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
        // All four keys are written each time, so choosing in one slot resets the other three to
        // -1.
        Hashtable characters = new Hashtable();
        
        // Mesmo o jogador não selecionando o slot refernete a algum 
        // personagem, foi deixado o valor -1 para os slots caso seja
        // necessário saber depois slots não preenchidos.
        characters.Add("s0", slot == 0 ? playerIndex : -1);
        characters.Add("s1", slot == 1 ? playerIndex : -1);
        characters.Add("s2", slot == 2 ? playerIndex : -1);
        characters.Add("s3", slot == 3 ? playerIndex : -1);
        
        PhotonNetwork.room.SetCustomProperties(characters);
    }
}
