using UnityEngine;
using UnityEngine.UI;

// The skill icon of a unit's battle slot: the unit's skill sprites, the active one shown, greyed while frozen.
public class SlotSkillHelper : MonoBehaviour
{
    public Image image;
    public Color colorFrozen = new Color(0.4f, 0.4f, 0.4f, 1f);

    private Sprite[] sprites = new Sprite[0];

    private int activeIndex;

    public void setSpritesCount(int count)
    {
        sprites = new Sprite[count];
    }

    public void setSprite(int index, Sprite sprite)
    {
        sprites[index] = sprite;
        if (index == activeIndex)
        {
            image.sprite = sprite;
        }
    }

    public void select(int index, bool isFrozen)
    {
        activeIndex = index;
        image.sprite = index >= 0 && index < sprites.Length ? sprites[index] : null;
        image.color = isFrozen ? colorFrozen : Color.white;
    }
}
