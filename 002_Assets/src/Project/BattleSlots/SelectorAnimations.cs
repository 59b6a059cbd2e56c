// The colour animations of a slot's selection image (BattleSlotSelector).
public enum SelectorAnimations
{
    None,
    FadeIn,
    FadeOut,
    FadeInOut
}
