/*
 * Shows the player's stamina in the top menu by polling StaminaManager every quarter second while
 * the object is enabled. The whole part of the stamina drives the "current/max" label, and the
 * fractional part sets how much of the fill and glow sprites is shown. Refresh swaps the sprites
 * for infinite or normal stamina and restarts polling. The last created instance is reachable
 * through the static self.
 */
using System.Collections;
using TMPro;
using UnityEngine;

using AE;

public class AETopMenuStamina : MonoBehaviour
{
    public TextMeshPro lb_stamina;
    public float stamina;
    public float staminaMax;
    public tk2dBaseSprite icon;
    public tk2dClippedSprite fill;
    public tk2dClippedSprite glow;

    static public AETopMenuStamina self;
    static float coef = 0.04f;

    void Awake()
    {
        self = this;
        lb_stamina.text = "0/0";
    }

    void OnEnable()
    {
        // Started by name so the string-based StopCoroutine calls can stop it.
        StartCoroutine("checkStamina");
    }

    void OnDisable()
    {
        StopCoroutine("checkStamina");
    }

    void OnDestroy()
    {
        self = null;
    }


    IEnumerator checkStamina()
    {
        while(true)
        {
            int sTemp = (int)StaminaManager.Instance.Stamina;
            int smTemp = (int)StaminaManager.Instance.StaminaMax;
            if (smTemp != 0) // smTemp == 0 when OUT of scene
            {
                // For example, Stamina 7.4 of 10 gives sTemp 7 and a clip height of 0.4, while a
                // full 10 of 10 is forced to 1 rather than 0.
                float part = (StaminaManager.Instance.Stamina == StaminaManager.Instance.StaminaMax ? 1f : StaminaManager.Instance.Stamina - sTemp);
                var rect = new Rect(0, 0, 1, part);
                fill.ClipRect = rect;
                glow.ClipRect = rect;

                if (sTemp != stamina || smTemp != staminaMax)
                {
                    float step = 0;
                    staminaMax = smTemp;
                    // Tweens the label from the last shown value to the new whole value over about
                    // half a second, advancing one step per frame. The new max is set first, so it
                    // shows at once.
                    while (step != 1)
                    {
                        step = Mathf.Clamp01(step + UnityEngine.Time.deltaTime * 2);
                        float val = Mathf.SmoothStep(stamina, sTemp, step);
                        lb_stamina.text = (int)val + "/" + staminaMax;
                        yield return new WaitForEndOfFrame();
                    }
                    // Recording the shown value here stops the tween from restarting until the
                    // whole stamina or max changes again.
                    stamina = sTemp;
                }
            }
            yield return new WaitForSeconds(0.25f);
        }
    }

    public void Refresh()
    {
        Utils.print("AETopMenuStamina.Refresh ---->> PlayerData.StatusBarInfo.HasInfiniteStamina : " + PlayerData.StatusBarInfo.HasInfiniteStamina);

        if (PlayerData.StatusBarInfo.HasInfiniteStamina)
        {
            icon.SetSprite("a047");
            fill.SetSprite("a219");
            glow.SetSprite("a220");
        }
        else
        {
            icon.SetSprite("a047");
            fill.SetSprite("a170");
            glow.SetSprite("a171");
        }
        
        StopCoroutine("checkStamina");
        // Restart only while active in the hierarchy, because a coroutine cannot be started on an
        // inactive object.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine("checkStamina");
        }
    }

    public static void RefillStaminaRequest()
    {
        StaminaRefillPopup.self.Show();
    }
}
