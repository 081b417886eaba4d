/*
 * Keeps the state of nine buttons (four directions, punch, kick, jump, special, super special) in
 * private flags that callers write through properties, so code can drive input by assignment. Each
 * button has Down, Pressed and Release flags. A true Pressed also sets Down, a true Release clears
 * Down, and false writes to either leave Down alone. Nothing here clears Pressed or Release later,
 * so whoever sets them must reset them, for example with ResetAll.
 */
using UnityEngine;

public class DummyPlayerInput : UserInput 
{
    /// <summary>
    /// Held flag. A direct write changes only Down, not Pressed or Release, so it can describe a
    /// button that is held with no press edge.
    /// </summary>
    public bool RightDown
    {
        get{ return this.b_rightDown; }
        set{this.b_rightDown = value; }
    }

    /// <summary>
    /// Set true to model a press: Down is raised in the same write, so one assignment yields both
    /// the edge and the held state. Setting false keeps Down as it was.
    /// </summary>
    public bool RightPressed
    {
        get{ return this.b_rightPressed; }
        set{this.b_rightPressed = value; if (value == true) this.RightDown = true; }
    }

    /// <summary>
    /// Set true to model a release: Down drops to false. Pressed is left untouched, so setting
    /// Pressed and then Release in one frame ends with Pressed true, Release true and Down false.
    /// </summary>
    public bool RightRelease
    {
        get{ return this.b_rightRelease; }
        set{this.b_rightRelease = value; if (value == true) this.RightDown = false; }
    }

    //LEFT
    public bool LeftDown
    {
        // Every group from here down to super special copies the Right pattern. A change to how
        // one button's setters link Down must be made in all nine groups to keep them consistent.
        get{ return this.b_leftDown; }
        set{this.b_leftDown = value; }
    }

    public bool LeftPressed
    {
        get{ return this.b_leftPressed; }
        set{this.b_leftPressed = value; if (value == true) this.LeftDown = true; }
    }

    public bool LeftRelease
    {
        get{ return this.b_leftRelease; }
        set{this.b_leftRelease = value; if (value == true) this.LeftDown = false; }
    }

    //UP
    public bool UpDown
    {
        get{ return this.b_upDown; }
        set{this.b_upDown = value; }
    }

    public bool UpPressed
    {
        get{ return this.b_upPressed; }
        set{this.b_upPressed = value; if (value == true) this.UpDown = true; }
    }

    public bool UpRelease
    {
        get{ return this.b_upRelease; }
        set{this.b_upRelease = value; if (value == true) this.UpDown = false; }
    }


    //DOWN
    public bool DownDown
    {
        get{ return this.b_downDown; }
        set{this.b_downDown = value; }
    }

    public bool DownPressed
    {
        get{ return this.b_downPressed; }
        set{this.b_downPressed = value; if (value == true) this.DownDown = true; }
    }

    public bool DownRelease
    {
        get{ return this.b_downRelease; }
        set{this.b_downRelease = value; if (value == true) this.DownDown = false; }
    }

    //PUNCH
    public bool PunchDown
    {
        get{ return this.b_punchDown; }
        set{this.b_punchDown = value; }
    }

    public bool PunchPressed
    {
        get{ return this.b_punchPressed; }
        set{this.b_punchPressed = value; if (value == true) this.PunchDown = true; }
    }

    public bool PunchRelease
    {
        get{ return this.b_punchRelease; }
        set{this.b_punchRelease = value; if (value == true) this.PunchDown = false; }
    }

    //KICK
    public bool KickDown
    {
        get{ return this.b_kickDown; }
        set{this.b_kickDown = value; }
    }

    public bool KickPressed
    {
        get{ return this.b_kickPressed; }
        set{this.b_kickPressed = value; if (value == true) this.KickDown = true; }
    }

    public bool KickRelease
    {
        get{ return this.b_kickRelease; }
        set{this.b_kickRelease = value; if (value == true) this.KickDown = false; }
    }

    //JUMP
    public bool JumpDown
    {
        get{ return this.b_jumpDown; }
        set{this.b_jumpDown = value; }
    }

    public bool JumpPressed
    {
        get{ return this.b_jumpPressed; }
        set{this.b_jumpPressed = value; if (value == true) this.JumpDown = true; }
    }

    public bool JumpRelease
    {
        get{ return this.b_jumpRelease; }
        set{this.b_jumpRelease = value; if (value == true) this.JumpDown = false; }
    }

    //SPECIAL
    public bool SpecialDown
    {
        get{ return this.b_specialDown; }
        set{this.b_specialDown = value; }
    }

    public bool SpecialPressed
    {
        get{ return this.b_specialPressed; }
        set{this.b_specialPressed = value; if (value == true) this.SpecialDown = true; }
    }

    public bool SpecialRelease
    {
        get{ return this.b_specialRelease; }
        set{this.b_specialRelease = value; if (value == true) this.SpecialDown = false; }
    }

    //SUPER SPECIAL
    public bool SuperSpecialDown
    {
        get{ return this.b_superSpecialDown; }
        set{this.b_superSpecialDown = value; }
    }

    public bool SuperSpecialPressed
    {
        get{ return this.b_superSpecialPressed; }
        // Like the other buttons, the super special setters change SuperSpecialDown.
        set{this.b_superSpecialPressed = value; if (value == true) this.SuperSpecialDown = true; }
    }

    public bool SuperSpecialRelease
    {
        get{ return this.b_superSpecialRelease; }
        set{this.b_superSpecialRelease = value; if (value == true) this.SuperSpecialDown = false; }
    }


    /// <summary>
    /// Backing flags, three per button in Down, Pressed, Release order, all false until written;
    /// only the properties above touch them.
    /// </summary>
    private bool b_rightDown;
    private bool b_rightPressed;
    private bool b_rightRelease;

    private bool b_leftDown;
    private bool b_leftPressed;
    private bool b_leftRelease;

    private bool b_upDown;
    private bool b_upPressed;
    private bool b_upRelease;

    private bool b_downDown;
    private bool b_downPressed;
    private bool b_downRelease;

    private bool b_punchDown;
    private bool b_punchPressed;
    private bool b_punchRelease;

    private bool b_kickDown;
    private bool b_kickPressed;
    private bool b_kickRelease;

    private bool b_jumpDown;
    private bool b_jumpPressed;
    private bool b_jumpRelease;

    private bool b_specialDown;
    private bool b_specialPressed;
    private bool b_specialRelease;

    private bool b_superSpecialDown;
    private bool b_superSpecialPressed;
    private bool b_superSpecialRelease;


    /// <summary>
    /// Writes through the properties, not the fields. Down is cleared first, and the false writes
    /// to Pressed and Release that follow do not touch Down, so all 27 flags end false whatever
    /// they held before.
    /// </summary>
    public void ResetAll()
    {
        this.RightDown = false;
        this.RightPressed = false;
        this.RightRelease = false;

        this.LeftDown = false;
        this.LeftPressed = false;
        this.LeftRelease= false;

        this.UpDown = false;
        this.UpPressed = false;
        this.UpRelease = false;

        this.DownDown = false;
        this.DownPressed = false;
        this.DownRelease = false;

        this.PunchDown = false;
        this.PunchPressed = false;
        this.PunchRelease = false;

        this.KickDown = false;
        this.KickPressed = false;
        this.KickRelease = false;

        this.JumpDown = false;
        this.JumpPressed = false;
        this.JumpRelease = false;

        this.SpecialDown = false;
        this.SpecialPressed = false;
        this.SpecialRelease = false;


        this.SuperSpecialDown = false;
        this.SuperSpecialPressed = false;
        this.SuperSpecialRelease = false;
    }
}
