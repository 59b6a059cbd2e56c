/*
 * Draws one level cell of the reward track: level number, rank icon and glow. The cell is styled
 * by whether that level's reward was received, is reached but unclaimed, or is still ahead. Each
 * cell makes its own copy of mat_icon, so _Multiplier changes affect only this icon.
 */
using UnityEngine;
using System.Collections;
using ALTEVEL;

public class PlayerLevelUpPopupItemUI : MonoBehaviour
{
    public TMPro.TextMeshPro lb_lvl;
    public tk2dBaseSprite icon;
    public tk2dBaseSprite glow;
    public Material mat_icon;
    Material mat;

    public void SetItem(int lvl, string _icon)
    {
        // Level 1 gets no visible cell.
        if (lvl == 1)
        {
            gameObject.SetActive(false);
            return;
        }
        else
            gameObject.SetActive(true);

        lb_lvl.text = lvl.ToString();
        icon.SetSprite(_icon);
        if(mat == null)
            mat = new Material(mat_icon);
        icon.GetComponent<MeshRenderer>().material = mat;
        // Stops any running pulse first, so a cell restyled into another state no longer glows.
        StopCoroutine("coGlow");
        // Levels up to the last received reward show at full brightness. Reached but unclaimed
        // levels pulse. Higher levels are dimmed to half-alpha glow and a 0.3 multiplier.
        if (lvl <= AETopMenu.self.Info.levelRewardsReceivedLast)
        {
            mat.SetFloat("_Multiplier", 1f);
            glow.color = new Color(1f, 1f, 1f, 1f);
        }
        else if (lvl <= AETopMenu.self.Info.level)
        {
            glow.color = new Color(1f, 1f, 1f, 1f);
            StartCoroutine("coGlow");
        }
        else
        {
            glow.color = new Color(1f, 1f, 1f, 0.5f);
            mat.SetFloat("_Multiplier", 0.3f);
        }
    }

    IEnumerator coGlow()
    {
        float t1 = 0.75f;
        float t2 = 2f;
        while (true) {
            // |sin(1.5t)| runs 0–1 with a period of about 2.1 s of unscaled time, and SmoothStep
            // maps it to a 0.75–2 multiplier, so the pulse continues while the game is paused.
            mat.SetFloat("_Multiplier", Mathf.SmoothStep(t1, t2, Mathf.Abs(Mathf.Sin(Time.unscaledTime * 1.5f))));
            yield return new WaitForEndOfFrame();
        }
    }
}
