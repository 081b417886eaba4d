/*
 * Level object that can track a player character and, when that character dies, plays a death
 * animation and ends the fight. Without a Character it is ready at once; otherwise a coroutine
 * waits for the container's playerController and subscribes OnDead to its DEAD event, and movement
 * does nothing until then. Each movement step keeps the ground reference at the current y while
 * grounded or at the stored y after FixY, optionally follows the character, and refreshes the
 * shadow.
 */
using System.Collections;
using UnityEngine;

public class SadivObject : DynamicLevelObject
{
    public float y;
    public Shadow shadow;
    bool onGround;
    bool isOk, isDead;

    public bool FollowCharacter;
    public PlayerControllerContainer Character;

	public GameObject moveSadivOnDead;
    Vector3 iniPoint;

    protected override void OnStart()
    {
        base.OnStart();
        OnGround();

        if (Character == null)
        {
            isOk = true;
            return;
        }

        iniPoint = this.transform.position;
        StartCoroutine(CheckSadiv());
    }

    IEnumerator CheckSadiv()
    {
        while (Character.playerController == null)
        {
            yield return null;
        }

        NormalPlayerController charcrtl = Character.playerController;
        // isOk is set only after this subscription, so MovimentationProcessor never reads
        // Character.playerController before it exists.
        charcrtl.DEAD += new System.Action<PlayerController, Vector2>(OnDead);
        isOk = true;
    }

    void OnDead(PlayerController arg1, Vector2 arg2)
    {
        if (_animatedSprite != null && FollowCharacter)
        {
            if (!arg1.OrientationIsRight)
            {
                _animatedSprite.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else
            {
               _animatedSprite.transform.localEulerAngles = new Vector3(0, 180, 0);
            }

            // Once isDead is set, MovimentationProcessor stops copying the character's position,
            // so the sprite stays where the character died.
            isDead = (bool)transform;
            _animatedSprite.TryPlayAnimation("Dead_Dead");
            _animatedSprite.GetComponent<MeshRenderer>().enabled = true;

            if (shadow != null)
            {
                shadow.ShowAgain();
            }
        }
        Kill();
    }

    public void Kill()
    {
        StageController _sc = FindObjectOfType<StageController>();

        if (_sc != null)
        {
            // Kill finishes the current wave if there is one, then calls KillPlayer on each
            // PlayerController in the enemy list.
            if (_sc.GetCurrentWave())
            {
                _sc.GetCurrentWave().FinishWave();
            }

            foreach (PlayerController _player in _sc.GetEnemyList())
            {
                _player.KillPlayer();
            }
        }
    }

    public void Hide()
    {
        _animatedSprite.GetComponent<MeshRenderer>().enabled = false;
    }

    protected override void MovimentationProcessor()
    {
        if (!isOk)
            return;

        base.MovimentationProcessor();
        SetGroundReference(new Vector3(transform.position.x, onGround ? transform.position.y : y, transform.position.z));

        if (FollowCharacter && Character != null && !isDead)
        {
            // Following moves this object onto the character each movement step, after the ground
            // reference is set.
            transform.position = Character.playerController.transform.position;
        }

        if (shadow != null)
        {
            shadow.UpdateShadow();
        }
    }

    public void OnGround()
    {
        onGround = true;
    }

    public void FixY()
    {
        y = transform.position.y;
        onGround = false;
    }
	
	public void FixY(int newY)
    {
        y = newY;
        onGround = false;
    }
}
