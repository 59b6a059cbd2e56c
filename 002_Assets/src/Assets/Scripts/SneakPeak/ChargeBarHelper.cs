using UnityEngine;

// The monsters' charge bar: one mark per turn a monster needs to charge its super skill, lit while charging.
public class ChargeBarHelper : MonoBehaviour
{
    public GameObject[] marks;
    public GameObject[] marksCharged;

    private int count;
    private int chargeCount;

    public void setCount(int value)
    {
        count = Mathf.Clamp(value, 0, marks.Length);
        for (int i = 0; i < marks.Length; i++)
        {
            marks[i].SetActive(i < count);
        }
        setChargeCount(chargeCount);
    }

    public void setChargeCount(int value)
    {
        chargeCount = Mathf.Clamp(value, 0, count);
        for (int i = 0; i < marksCharged.Length; i++)
        {
            marksCharged[i].SetActive(i < chargeCount);
        }
    }
}
