using UnityEngine;

// Set on a skill's trail prefab: whether it travels from the caster to the target (a projectile) and how long it plays.
public class BattleTrail : MonoBehaviour {
    public bool isTraveling;
    public bool dontMoveProjectile;
    // a travelling trail's flight time is the caster-target time times this; a standing one plays this many seconds
    public float speedScale = 1f;
    public float trailCurveSizeMultiplier = 1f;

    [HideInInspector]
    public Transform target;
}
