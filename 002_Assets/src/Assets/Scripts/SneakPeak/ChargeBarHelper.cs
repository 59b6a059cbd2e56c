using UnityEngine;

// The monsters' charge bar: one mark per turn a monster needs to charge its super skill, lit while charging.
public class ChargeBarHelper : MonoBehaviour
{
    public GameObject[] marks;
    public GameObject[] marksCharged;

    public int Count { get; private set; }
    public int ChargeCount { get; private set; }

    public void setCount(int count)
    {
        Count = Mathf.Clamp(count, 0, marks.Length);
        for (int i = 0; i < marks.Length; i++)
        {
            marks[i].SetActive(i < Count);
        }
        setChargeCount(ChargeCount);
    }

    public void setChargeCount(int count)
    {
        ChargeCount = Mathf.Clamp(count, 0, Count);
        for (int i = 0; i < marksCharged.Length; i++)
        {
            marksCharged[i].SetActive(i < ChargeCount);
        }
    }
}
