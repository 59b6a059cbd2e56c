/*
 * Counts down charge ticks for a battle skill and shows them through ChargeBarHelper. The total is
 * 5 when a boss is present and otherwise depends on how many monsters are alive.
 * decreaseChargeCooldown removes one tick. At zero it triggers the charge animation and starts a
 * one-second delay. When that delay runs out in Update, the count is reset for the monsters still
 * alive. The last instance to wake becomes the static instance. specificMonsterForCharge lets a
 * caller pick the next monster to charge.
 */
using UnityEngine;
using Saga.Common;
using Saga.Database.Entities;

public class TempChargeBar : MonoBehaviour
{
    public GameObject skillIcon;
    public ChargeBarHelper helper;

    /// <summary>
    /// −1 means no total has been set yet.
    /// </summary>
    private int _ActualChargeCount = -1;
    private int _TotalChargeCount = -1;
    [HideInInspector]
    public bool canShowIcon = false;

    public static BattleSlotMonster specificMonsterForCharge;
    static public TempChargeBar instance = null;

    private float willResetCharge = -1;

    public int ActualChargeCount
    {
        get
        {
            return _ActualChargeCount;
        }
        set
        {
            // Clamped to 0..total; the helper receives ticks used (total − actual). Example: total
            // 4, setting 5 stores 4 and sends 0.
            int tmp = Mathf.Clamp(value, 0, _TotalChargeCount);
            if (tmp != _ActualChargeCount)
            {
                _ActualChargeCount = tmp;
                helper.setChargeCount(_TotalChargeCount - _ActualChargeCount);
            }
        }
    }

    public int InverseActualChargeCount
    {
        get
        {
            // Example: total 4 with 1 tick left gives 4.
            return _TotalChargeCount - _ActualChargeCount + 1;
        }
    }

    public int TotalChargeCount
    {
        get
        {
            return _TotalChargeCount;
        }
        set
        {
            // The helper is only told when the total actually changes.
            if (value != _TotalChargeCount)
            {
                _TotalChargeCount = value;
                helper.setCount(_TotalChargeCount);
            }
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void chargeNextMonster(BattleSlots monsters = null)
    {
        Debug.LogFormat("Will charge next monster...");
        if (specificMonsterForCharge == null)
        {
            chargeRandomMonster(monsters);
        }
        else
        {
            chargeMonster(specificMonsterForCharge);
            // The chosen monster is charged once, then later calls go back to random picks.
            specificMonsterForCharge = null;
        }
    }
    private void Update()
    {
        // Positive only after OnSkillCharged; Update subtracts scaled frame time and resets the
        // count on the frame it reaches zero.
        if (willResetCharge > 0) { 
            willResetCharge -= Time.deltaTime;
            if (willResetCharge <= 0)
            {
                OnAfterMonsterCharged();
            }
        }
    }

    private void OnAfterMonsterCharged()
    {
        var monsters = BattleController.Instance.AllSlots.Alive().WithFraction(Fractions.Monster);
        resetActualChargeCount(monsters);
    }

    public void chargeRandomMonster(BattleSlots monsters = null)
    {
        if (monsters == null) monsters = BattleController.Instance.AllSlots.Alive().WithFraction(Fractions.Monster);
        var monsterLeft = monsters.NotCharged().Any();
        if (monsterLeft)
        {
            Debug.LogFormat("Charged monster {0}", monsterLeft.Title);
            chargeMonster(monsterLeft);
        }
    }

    public void chargeMonster(BattleSlotBase monster)
    {
        if (monster != null)
        {
            monster.IsCharged = true;
            monster.OnSkillCharged();
        }
    }

    public void OnSkillCharged()
    {
        skillIcon.GetComponent<Animator>().SetTrigger("charge");
        willResetCharge = 1f;
    }

    /// <summary>
    /// Any boss gives 5. Otherwise 1 to 5 monsters map to 2, 3, 3, 4, 4; for example 3 monsters
    /// give charges[2] = 3. No monsters or more than five give −1. Each slot is cast to
    /// BattleSlotMonster.
    /// </summary>
    public int getTotalChargeCountForMonstersCount(BattleSlots monsters)
    {
        //has boss? charge 5 ticks
        foreach (BattleSlotMonster monster in monsters)
        {
            if (monster.Unit.bossType == (int)Unit.BossType.Boss)
            {
                return 5;
            }
        }


        int count = monsters.Count;
        int[] charges = new int[5] { 2, 3, 3, 4, 4 };
        if (count > 0 && count < 6)
        {
            return charges[count - 1];
        }
        else
        {
            return -1;
        }
    }

    public void resetActualChargeCount(BattleSlots monsters)
    {
        // The total is set before the actual count so the actual setter clamps against the new
        // total. Example: with the old total 2 and the new total 4, the reverse order would leave
        // the actual count at 2.
        TotalChargeCount = getTotalChargeCountForMonstersCount(monsters);
        ActualChargeCount = TotalChargeCount;
    }

    public bool decreaseChargeCooldown(int monsterCount)
    {
        // Returns true when this tick empties the count and the skill charges; otherwise it
        // reports the decrease to BattleHandler.
        ActualChargeCount = ActualChargeCount - 1;
        if (ActualChargeCount == 0)
        {
            OnSkillCharged();
            return true;
        }
        else
        {
            BattleHandler.Instance.callSkillChargeDecreased(null);
            return false;
        }


    }
}
