using UnityEngine;

// Set on a monster skin prefab: its Spine animation names, size, center and where its bars and balloon sit.
public class MonsterSkinOptions : MonoBehaviour
{
    public string animationIntro;
    public string animationIdle = "Idle";
    public string animationAttackFront;
    public string animationAttackBack;
    public string animationAttackSuper;
    public string animationHit;
    public string animationDeath;

    public Vector2 scale = Vector2.one;
    public Transform center;

    public float healthBarSize;
    public Vector2 healthBarOffset;
    public float baloonVerticalOffset;

    // the monster stands on the second set of slot positions (BattleController.hostileMonstersSlots2)
    public bool useAlternativePositionSet;
}
