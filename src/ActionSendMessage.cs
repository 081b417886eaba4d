/*
 * A sequence action that acts on one scene object: it switches the object on or off, or sends it a
 * named Unity message. The message can carry one int, float or bool argument and can be broadcast
 * to children. When constantID is non-zero it replaces linkedObject on every run, with null if no
 * match is found. End makes the sequence wait when an Interact message goes to an object whose
 * Cutscene has a trigger time of zero.
 */
using AC;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ActionSendMessage: Sends a String message to a GameObject using SendMessage / BroadcastMessage
/// Message can be have/not have parameters. 
/// </summary>
[System.Serializable]
public class ActionSendMessage : Action
{
    public bool isSelf = false;
    public int constantID = 0;
    public GameObject linkedObject;

    public enum MessageToSend
    {
        TurnOn,
        TurnOff,
        Interact,
        Kill,
        Custom
    }

    public MessageToSend messageToSend;
    public string customMessage;
    public bool sendValue;
    public bool sendIntValue;
    public int customValue;
    public bool sendFloatValue;
    public float customFloatValue;
    public bool sendBoolValue;
    public bool customBoolValue;
    public bool useBroadcast = false;

    [SerializeField] private bool m_canBeSkipped;

    public ActionSendMessage()
        : base()
    {
        isDisplayed = true;
        title = "Object: Send message";
    }

    public override float Run()
    {	
        // Init
        if (constantID != 0)
        {
            // If no component with this ID exists, the object is cleared and nothing is sent this
            // run.
            ConstantID myObj = Serializer.returnComponent<ConstantID>(constantID);
            if (myObj != null)
            {
                linkedObject = myObj.gameObject;
            }
            else
            {
                linkedObject = null;
            }
        }
        
        // Uses Unity's object truth test, so a destroyed object counts as absent.
        if (linkedObject)
        {   
            if (messageToSend == MessageToSend.TurnOn)
            {
                linkedObject.SetActive(true);
            }
            else if (messageToSend == MessageToSend.TurnOff)
            {
                linkedObject.SetActive(false);
            }
            else if (messageToSend == MessageToSend.Interact)
            {
                DoSendMessage("Interact");
            }
            else if (messageToSend == MessageToSend.Kill)
            {
                DoSendMessage("Kill");
            }
            else
            {
                DoSendMessage(customMessage);
            }
        }
        
        return 0;
    }

    void DoSendMessage(string message)
    {
        // Argument flags are checked in the order int, float, bool, so only the first one set is
        // sent; with sendValue set but none of the three, no message goes out.
        if (!sendValue)
        {   
            if (!useBroadcast)
            {
                // With Unity's default options, a target that has no receiving method logs an
                // error.
                linkedObject.SendMessage(message);
            }
            else
            {
                linkedObject.BroadcastMessage(message);
            }
        }
        else if (sendIntValue)
        {   
            if (!useBroadcast)
            {
                linkedObject.SendMessage(message, customValue);
            }
            else
            {
                linkedObject.BroadcastMessage(message, customValue);
            }
        }
        else if (sendFloatValue)
        {   
            if (!useBroadcast)
            {
                linkedObject.SendMessage(message, customFloatValue);
            }
            else
            {
                linkedObject.BroadcastMessage(message, customFloatValue);
            }
        }
        else if (sendBoolValue)
        {   
            if (!useBroadcast)
            {
                linkedObject.SendMessage(message, customBoolValue);
            }
            else
            {
                linkedObject.BroadcastMessage(message, customBoolValue);
            }
        }
    }

    public override int End(List<Action> actions)
    {        
        // Only an Interact message triggers the wait; every other case continues through the base
        // End.
        if (linkedObject && (messageToSend == MessageToSend.Interact)
            && linkedObject.GetComponent<Cutscene>())
        {
            Cutscene linkedCutscene = linkedObject.GetComponent<Cutscene>();
            if (linkedCutscene.triggerTime == 0f)
            {
                // Wait for cutscene to finish
                return (-2);
            }
        }
        
        return base.End(actions);
    }

    public override bool CheckShouldSkip()
    {
        // Skipping depends on the serialized flag alone, whatever message is set.
        return m_canBeSkipped;
    }

}
