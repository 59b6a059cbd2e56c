using UnityEngine;

/// <summary>
/// The player's stamina between two server answers: it regains StaminaPerSec every second up to StaminaMax;
/// spending it (Stamina -= cost) or an answer from the server (Stamina = value) starts the count again.
/// </summary>
public class StaminaManager
{
    private static StaminaManager instance;

    public static StaminaManager Instance
    {
        get
        {
            if (instance == null)
                instance = new StaminaManager();
            return instance;
        }
    }

    private float stamina;
    private float since;

    public float StaminaMax { get; set; }
    public float StaminaPerSec { get; set; }

    public float Stamina
    {
        // Regain is worked out on read and capped at StaminaMax. For example, 5 stamina at 0.1 per
        // second reads 8 after 30 seconds, or StaminaMax if that is lower. The stored value is
        // never capped.
        get { return Mathf.Min(StaminaMax, stamina + (Time.realtimeSinceStartup - since) * StaminaPerSec); }
        set
        {
            stamina = value;
            since = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// With both rates at 0, Stamina reads 0 until the server sets them.
    /// </summary>
    public void Reset()
    {
        StaminaMax = 0f;
        StaminaPerSec = 0f;
        Stamina = 0f;
    }
}
