/*
 * Shows the player's level, rank icon and experience bar, reading all of them from AETopMenu's
 * Info whenever UpdateData is called.
 */
using UnityEngine;
using System.Collections;

public class AETopMenuLevel : MonoBehaviour
{
    public TMPro.TextMeshPro lb_level;
    public tk2dUIMask mask;
    public tk2dBaseSprite rank;

    public static AETopMenuLevel self;

    void Awake()
    {
        self = this;
    }

    void OnDestroy()
    {
        self = null;
    }

    /// <summary>
    /// Lerps the mask width from its current x to val2, rebuilding the mask each frame. Step grows
    /// by twice the frame time, so the bar settles in about half a second.
    /// </summary>
    IEnumerator coUpdateMask(float val2)
    {
        float val1 = mask.size.x, step = 0;

        while (step != 1)
        {
            step = Mathf.Clamp01(step + Time.deltaTime * 2);

            Vector2 size = mask.size;
            size.x = Mathf.Lerp(val1, val2, step);
            mask.size = size;

            mask.Build();

            yield return new WaitForEndOfFrame();
        }
    }

    public void UpdateData()
    {
        // Skipped while inactive, because Unity cannot start a coroutine on an inactive object.
        if (gameObject.activeSelf)
        {
            lb_level.text = LocalLang.findTextWithStringId("pprofile_lb_lvl") + " " + AETopMenu.self.Info.level;
            rank.SetSprite(Ranking.RankByLevel(AETopMenu.self.Info.level).icon);

            // Progress 0 maps to width 8.56 and progress 1 to 0, so 0.25 gives 6.42.
            StartCoroutine(coUpdateMask(Mathf.Lerp(8.56f, 0f, AETopMenu.self.Info.GetCurrentLevelData().LevelProgress(AETopMenu.self.Info.experienceCurrent))));
        }
    }
}
