/*
 * Plain data pair of a player controller and an enemy slot count, starting as null and 0.
 */
using UnityEngine;

public class TargetProperties {

    public NormalPlayerController playerController_controller;

    public int i_enemiesSlots;

    public TargetProperties()
    {
        playerController_controller = null;
        i_enemiesSlots = 0;
    }
}
