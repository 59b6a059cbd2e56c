/*
 * Covers the camera's scroll rectangle with a width by height grid of slowly drifting cloud
 * sprites. A region texture's red channel decides, per cell, whether that cloud stays opaque or
 * fades out and deactivates. Awake builds the grid and drift tweens. Update, only when the camera
 * moves or zooms, stops drift for cells outside the view plus a margin and restarts it inside.
 * SetRegion(string) finds a texture by name and fades cells to match it, diffing against the
 * previous texture after the first call, then invokes the callback once the fade time has passed.
 */
using UnityEngine;
using AE;

public class MapMatrixFogOfWar : MonoBehaviour {

    public int selectedRegion;
    public int width;
    public int height;
    public AECameraScroll camScroll;
    public Camera cam;
    public tk2dSprite cloudSample;

    /// <summary>
    /// Cell (x, y) reads pixel (x, height - y - 1), because texture rows count upward while grid
    /// rows count downward from the rect's top. Each texture needs at least width by height pixels
    /// and must be readable for GetPixel.
    /// </summary>
    public Texture2D[] regions;

    /// <summary>
    /// One renderer per cell, indexed [x, y], with y counting down from rect.y.
    /// </summary>
    Renderer[,] matrix;

    /// <summary>
    /// World-unit padding around the camera view, so clouds just off screen keep drifting.
    /// </summary>
    Vector3 margin = new Vector3(9, 4, 0);
    /// <summary>
    /// OnEnable offsets this by one, so the first Update after enabling always sees a change and
    /// recomputes visibility.
    /// </summary>
    Vector3 camLastPos = Vector3.one;

    Rect rect;

    float stepX;
    float stepY;

    static readonly float changeTime = 1;
    bool changing;
    public Color normalColor;

    static float maxAlpha = 1;

    static readonly string[] clouds = new string[] { "cloud_1", "cloud_2", "cloud_3", "cloud_4" };

    /// <summary>
    /// -1 until the first region is applied; after that, SetRegion only retweens cells that differ
    /// from this texture.
    /// </summary>
    int lastRegion = -1;

    /// <summary>
    /// A null entry means that cell's drift is stopped, because it is off view or its cloud is
    /// inactive.
    /// </summary>
    Tween[,] tweens;

    void Awake()
    {
        matrix = new Renderer[width, height];
        tweens = new Tween[width, height];
        rect = camScroll.rect;

        stepX = rect.width / this.width;
        stepY = rect.height / this.height;

        for (int x = 0; x < width; x++)
        for (int y = 0; y < height; y++)
        {
            // Cell (0, 0) reuses the sample sprite and every other cell is a clone, so the sample
            // becomes part of the grid.
            tk2dSprite cloud = ((x == 0 && y == 0) ? cloudSample : Instantiate(cloudSample) as tk2dSprite);
            cloud.SetSprite(clouds[Random.Range(0, clouds.Length)]);
            cloud.FlipX = Random.value < 0.5f;
            cloud.FlipY = Random.value < 0.5f;
            cloud.transform.parent = transform;
            // Centers the cloud in its cell, with depth falling by 0.05 per diagonal step. For
            // example, rect.x 0, rect.y 10 and steps of 2 put cell (1, 2) at (3, 5, -0.15).
            cloud.transform.position = new Vector3(rect.x + (x + 0.5f) * stepX, rect.y - (y + 0.5f) * stepY, -(x + y) * 0.05f);
            cloud.color = normalColor;

            matrix[x, y] = cloud.GetComponent<Renderer>();

            var pos = cloud.transform.position;
            var vtex = ((Vector2) Random.onUnitSphere);

            // Drifts ±0.35 along a random direction whose length is at most 1 (the cast drops z),
            // ping-ponging with a duration of 10 to 15, since the integer Range excludes 16.
            tweens[x, y] = Tween.Create(cloud.transform, TweenParam.Position, Random.Range(10, 16)).Range(pos - ((Vector3)vtex) * 0.35f, pos + ((Vector3)vtex) * 0.35f).WrapMode(TweenWrapMode.PingPong).LerpMode(TweenMode.Smooth);
            tweens[x, y].Start();
        }
    }

    void OnEnable()
    {
        // Tweens are frozen on disable by a zero time scale rather than stopped, so they resume
        // where they were.
        camLastPos = cam.transform.position + Vector3.one;

        for (int x = 0; x < width; x++)
        for (int y = 0; y < height; y++)
        {
            if (tweens[x, y] != null)
                tweens[x, y].TimeScale = 1;
        }
    }

    void OnDisable()
    {
        for (int x = 0; x < width; x++)
        for (int y = 0; y < height; y++)
        {
            if (tweens[x, y] != null)
                tweens[x, y].TimeScale = 0;
        }
    }

    float camLastOrthoSize;

    void Update()
    {
        Vector3 posDif = cam.transform.position - this.camLastPos;
        float sizeDif = cam.orthographicSize - camLastOrthoSize;

        // Skips all work while the camera neither moves nor zooms.
        if (posDif == Vector3.zero && sizeDif == 0)
			return;
        this.camLastPos = this.cam.transform.position;
        camLastOrthoSize = cam.orthographicSize;

        // World corners of the screen, widened by margin on each side.
        Vector2 camBotLeft = cam.ScreenToWorldPoint(Vector3.zero) - margin;
        Vector2 camTopRight = cam.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)) + margin;

        for (int x = 0; x < width; x++)
        for (int y = 0; y < height; y++)
        {
            var rend = matrix[x, y];
            var pos = (Vector2) rend.transform.position;

            if (pos.x > camBotLeft.x && pos.y > camBotLeft.y && pos.x < camTopRight.x && pos.y < camTopRight.y)
            {
                // A visible, active cloud without drift restarts it around its home cell position,
                // not its current position.
                if (tweens[x, y] == null && rend.gameObject.activeSelf)
                {
                    var posl = new Vector3(rect.x + (x + 0.5f) * stepX, rect.y - (y + 0.5f) * stepY, -(x + y) * 0.05f);
                    var vtex = ((Vector2) Random.onUnitSphere);
                    tweens[x, y] = Tween.Create(rend.transform, TweenParam.Position, Random.Range(10, 16)).Range(posl - ((Vector3)vtex) * 0.35f, posl + ((Vector3)vtex) * 0.35f).WrapMode(TweenWrapMode.PingPong).LerpMode(TweenMode.Smooth);
                    tweens[x, y].Start();

                    rend.enabled = true;
                }
                else if (tweens[x, y] != null && !rend.gameObject.activeSelf)
                {
                    tweens[x, y].Stop();
                    tweens[x, y] = null;
                    rend.GetComponent<Renderer>().enabled = false;
                }
            }
            else if (tweens[x, y] != null)
            {
                tweens[x, y].Stop();
                tweens[x, y] = null;
                rend.enabled = false;
            }
        }
    }

    int regionIndex;
    /// <summary>
    /// Orders regions by the index of the texture named by their skin. Skins with no matching
    /// texture get -1 and sort first.
    /// </summary>
    public void SortRegionsBySkin(RegionInfoList rlist)
    {
        rlist.Sort(delegate(RegionInfo x, RegionInfo y)
        {
            int indexX = IndexOfRegionByName(x.skin);
            int indexY = IndexOfRegionByName(y.skin);

            if (indexX > indexY)
            {
                return 1;
            }
            else if (indexY > indexX)
                return -1;

            return 0;
        });
    }

    private voidEmpty onFinish;
    /// <summary>
    /// When the object is inactive or no texture has this name, onFinish runs immediately.
    /// Otherwise it is stored and called after the fade.
    /// </summary>
    public void SetRegion(string regionSkin, voidEmpty onFinish = null)
    {
        this.onFinish = onFinish;

        if (gameObject.activeSelf)
        {
            for (int i = 0; i < regions.Length; i++)
            {
                if (regions[i].name.Equals(regionSkin))
                {
                    regionIndex = i;
                    SetRegion(i);
                    return;
                }
            }
        }
        if (onFinish != null)
        {
            onFinish();
        }
    }

    /// <summary>
    /// The first region fades every cell with a non-zero red value; later regions touch only cells
    /// whose red value changed.
    /// </summary>
    private void SetRegion(int index)
    {
        if (!changing)
        {
            if (lastRegion < 0)
            {
                for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    var rend = matrix[x, y];
                    var cor = regions[index].GetPixel(x, height - y - 1);

                    if (cor.r != 0)
                    {
                        // Red 0.1 gives 0.9, above 0.8, so the cloud fades to full alpha and stays
                        // active. Red 0.5 gives 0.5, so it fades to 0 and is then deactivated.
                        var da = maxAlpha * (1 - cor.r);

                        // Activated before tweening so that a fade on a hidden cloud is visible.
                        if (!rend.gameObject.activeSelf)
                            rend.gameObject.SetActive(true);

                        var t = Tween.Create(matrix[x, y].transform, TweenParam.tk2dSpriteColor, changeTime).RangeEnd(normalColor.ColorA(da > 0.8f ? 1 : 0)).LerpMode(TweenMode.Smooth);

                        if (da < 0.8f)
                            t.SetOnFinish(delegate(Tween anim)
                            {
                                rend.gameObject.SetActive(false);
                            });

                        t.Start();
                    }
                }
            }
            else
            {
                for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    var rend = matrix[x, y];
                    var corL = regions[lastRegion].GetPixel(x, height - y - 1);
                    var corN = regions[index].GetPixel(x, height - y - 1);

                    if (corL.r != corN.r)
                    {
                        var a = maxAlpha * (1 - corN.r);

                        if (!rend.gameObject.activeSelf)
                            rend.gameObject.SetActive(true);

                        var t = Tween.Create(rend.transform, TweenParam.tk2dSpriteColor, changeTime).RangeEnd(normalColor.ColorA(a > 0.8f ? 1 : 0)).LerpMode(TweenMode.Smooth);

                        if (a < 0.8f)
                            t.SetOnFinish(delegate(Tween t2)
                            {
                                rend.gameObject.SetActive(false);
                            });

                        t.Start();
                    }
                }
            }

            lastRegion = index;

            // After the fade time, clears the flag and calls the stored callback once, then drops
            // it.
            TweenEngine.Instance.InvokeDelayed(delegate()
            {
                changing = false;

                if (onFinish != null)
                {
                    onFinish();
                    onFinish = null;
                }

                return false;
            }, changeTime);
        }
    }

    /// <summary>
    /// Linear search by texture name; -1 when no texture matches.
    /// </summary>
    private int IndexOfRegionByName(string rname)
    {
        for (int i = 0; i < regions.Length; i++)
        {
            if (regions[i].name.Equals(rname))
            {
                return i;
            }
        }

        return -1;
    }

    public bool refresh;
}
