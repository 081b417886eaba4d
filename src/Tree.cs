/*
 * Plays a tree's shake or idle look on two sprite animators, trunk and top, with a particle system
 * that plays while shaking and stops on idle. It also keeps both animators paused while the game
 * is paused or a special is in action. Shake, Idle and Update each do nothing if either animator
 * or the particle system is missing.
 */
using UnityEngine;

public class Tree : MonoBehaviour
{
    [Header("Setup")]
    public tk2dSpriteAnimator sprAnim_tree;
    public tk2dSpriteAnimator sprAnim_treeTop;
    public ParticleSystem particleSystem_tree;
    public string str_treeShake;
    public string str_treeIdle;
    public string str_treeTopShake;
    public string str_treeTopIdle;
    public GameObject go_target;

    public void Shake()
    {
        if (sprAnim_tree == null || sprAnim_treeTop == null || particleSystem_tree == null)
        {
            return;
        }

        // A clip is played only when AuthorizeAnimation allows it for that animator, so trunk and
        // top are checked separately and one can switch without the other.
        if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_tree, str_treeShake, false))
        {
            sprAnim_tree.Play(sprAnim_tree.GetClipByName(str_treeShake));
        }

        if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_treeTop, str_treeTopShake, false))
        {
            sprAnim_treeTop.Play(sprAnim_treeTop.GetClipByName(str_treeTopShake));
        }
        
        particleSystem_tree.Play();
    }
    
    public void Idle()
    {
        if (sprAnim_tree == null || sprAnim_treeTop == null || particleSystem_tree == null)
        {
            return;
        }
        
        if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_tree, str_treeIdle, false))
        {
            sprAnim_tree.Play(sprAnim_tree.GetClipByName(str_treeIdle));
        }
        
        if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_treeTop, str_treeTopIdle, false))
        {
            sprAnim_treeTop.Play(sprAnim_treeTop.GetClipByName(str_treeTopIdle));
        }
        
        particleSystem_tree.Stop();
    }

    void Update()
    {
        if (sprAnim_tree == null || sprAnim_treeTop == null || particleSystem_tree == null)
        {
            return;
        }

        sprAnim_tree.Paused = StageController.IsGamePaused || StageController.SpecialInAction;
        sprAnim_treeTop.Paused = StageController.IsGamePaused || StageController.SpecialInAction;
    }
}
