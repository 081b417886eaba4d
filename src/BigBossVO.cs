/*
 * Mutable runtime values of a boss, kept as plain ints, a float and flags; Reset sets every one to
 * zero or false.
 */
using UnityEngine;

public class BigBossVO
{
    public int i_playerState;

    public int i_currentAction;

    public int i_jokenpoAction;

    public int i_spiritualHandsToCreate;

    public int i_specialSelected;

    public float f_currentLife;

    public bool b_goToLeft;

    public bool b_goToRight;

    /// <summary>
    /// This method is used to reset all values
    /// </summary>
    public void Reset()
    {
        i_playerState = 0;
        i_currentAction = 0;
        i_jokenpoAction = 0;
        i_spiritualHandsToCreate = 0;
        i_specialSelected = 0;
        // Life is zeroed as well, so a caller has to set it again after Reset.
        f_currentLife = 0; 
        b_goToLeft = false;
        b_goToRight = false;
    }
}
