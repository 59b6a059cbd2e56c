using UnityEngine;

// Outside a battle, keeps the BattleHandler the units' slots report to, and the squad's stats calculator.
// A battle brings its own handler; when it is gone, Regenerate() hands the hub back to this one.
public class BattleHandlerGenerator : MonoBehaviour
{
    public static BattleHandlerGenerator self;

    public BattleStatsCalculator BattleCalc;

    void Awake()
    {
        self = this;
        Regenerate();
    }

    void OnDestroy()
    {
        if (self == this)
        {
            self = null;
        }
    }

    public void Regenerate()
    {
        BattleHandler handler = GetComponent<BattleHandler>();
        if (handler == null)
        {
            handler = gameObject.AddComponent<BattleHandler>();
        }
        BattleHandler.Instance = handler;

        if (BattleCalc == null)
        {
            BattleCalc = BattleStatsCalculator.FindInSceneOrAdd(gameObject, null);
        }
    }
}
