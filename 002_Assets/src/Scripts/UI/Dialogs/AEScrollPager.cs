using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AEScrollPager : MonoBehaviour
{
    public delegate void voidInt(int i);
    public bool XorYAxis; //whether you want it to be horizontal (true) or vertical(False), if false page switch would be done by moving the camera vertically
    public float origin;
    public float movePageThreshold = 1f;//moves accordoting to origin, if intentional move is greater than this one this would be moved on the page movedirection
    public float pageSize;
    public bool pageSizeFitScreen;
    public int pageCount;
    public int currentPage;
    public voidInt del_OnChangePage;

    Transform trans;
    Camera cam;
    Vector2 lastPos;
    Vector2 utoP;
    //move coroutine states
    bool inTrans = false;

    // Use this for initialization
    void Awake()
    {
        trans = transform;
        cam = GetComponent<Camera>();
        //create convertion from screen point to unit point 
        Vector3 max = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)) - cam.ScreenToWorldPoint(Vector3.zero);
        if (pageSizeFitScreen)
            pageSize = XorYAxis ? max.x : max.y;
        // World units per screen pixel. Example: 19.2 units across 1920 pixels gives 0.01.
        utoP = new Vector2(max.x / Screen.width, max.y / Screen.height);
        //go to current page
        trans.localPosition = getPositionByPage(currentPage);
    }

    // Update is called once per frame
    void Update()
    {
        if (!inTrans) {
            if (Input.GetMouseButtonDown(0)) {
                lastPos = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0)) {
                Vector2 pos = Input.mousePosition;
                Vector2 delta = pos - lastPos;
                lastPos = pos;
                // The camera moves opposite to the pointer, clamped between the first and last
                // page.
                set_pos(delta);
            }
            else if (Input.GetMouseButtonUp(0)) {
                // Snaps at most one page away, and only past movePageThreshold. Because set_pos
                // clamps the position, a drag keeps the result within 0..pageCount-1.
                int page = getPageByPosition(trans.localPosition); //get the position and process page it must be on, after it go to that page
                SetCurrentPage(page, true);
            }
        }
        // Disables tk2d input while the camera is more than half the threshold off the current
        // page, so dragging does not click buttons.
        toogle_active_input();
    }

    void set_pos(Vector2 delta)
    {
        Vector3 pos = trans.localPosition;
        if (XorYAxis)
            pos.x = Mathf.Clamp(pos.x - delta.x * utoP.x, origin, origin + pageSize * (pageCount - 1));
        else
            pos.y = Mathf.Clamp(pos.y - delta.y * utoP.y, origin, origin + pageSize * (pageCount - 1));
        trans.localPosition = pos;
    }

    //Setting the current page 
    public void SetCurrentPage(int page, bool animated=true)
    {
        // Exact comparison: if already on the page, nothing happens and the callback is not
        // raised.
        if (trans.localPosition != getPositionByPage(page)) { //if we're not on the desired page already
            if (animated) {
                // inTrans blocks drag handling in Update until the coroutine finishes.
                inTrans = true;
                StartCoroutine(coGo(page));
            }
            else {
                trans.localPosition = getPositionByPage(page);
                currentPage = page;
                if (del_OnChangePage != null)
                    del_OnChangePage.Invoke(currentPage);
            }
        }
    }


    void toogle_active_input()
    {
        if (Vector3.Distance(getPositionByPage(currentPage), trans.localPosition) > movePageThreshold * 0.5f && tk2dUIManager.Instance.InputEnabled) //if cam was moved to page for more then a treshold
            tk2dUIManager.Instance.InputEnabled = false; //cannot click 
        else if (Vector3.Distance(getPositionByPage(currentPage), trans.localPosition) < movePageThreshold * 0.5f && !tk2dUIManager.Instance.InputEnabled) 
            tk2dUIManager.Instance.InputEnabled = true; //can click 
    }
    //convert page index to position vector 
    Vector3 getPositionByPage(int page)
    {
        if (XorYAxis) {
            // Only the paging axis is replaced; the other coordinates are kept.
            Vector3 nv = trans.localPosition;
            nv.x = origin + page * pageSize;
            return nv;
        }
        else {
            Vector3 nv = trans.localPosition;
            nv.y = origin + page * pageSize;
            return nv;
        }
    }
    //convert position vector to page index
    int getPageByPosition(Vector3 pos)
    {
        float currentPos = origin + currentPage * pageSize;
        if (XorYAxis) {
            if (pos.x - currentPos < -movePageThreshold)
                return currentPage - 1;
            else if (pos.x - currentPos > movePageThreshold)
                return currentPage + 1;
            return currentPage;
        }
        else {
            if (pos.y - currentPos < -movePageThreshold)
                return currentPage - 1;
            else if (pos.y - currentPos > movePageThreshold)
                return currentPage + 1;
            return currentPage;
        }
    }
    //coroutine that would smoothly change page 
    IEnumerator coGo(int pos)
    {
        Vector3 current = trans.localPosition;
        Vector3 target = getPositionByPage(pos);
        float step = 0;
        // Duration is about distance / (1.75 * pageSize) seconds. A one-page move takes about 0.57
        // s, and the clamp caps speed at 10, so no move is shorter than 0.1 s.
        float speed = Mathf.Clamp(1.75f * (pageSize / Vector3.Distance(current, target)), 0, 10); //calculate speed depending on the distance between page, so far pageller would change its position faster
        // Clamp01 guarantees step reaches exactly 1, so the loop ends with the camera on the
        // target.
        while (step != 1) { //while there is any step to made
            step = Mathf.Clamp01(step + Time.deltaTime * speed); //increase a step
            trans.localPosition = Vector3.Lerp(current, target, Mathf.SmoothStep(0, 1, step)); //set within a step 
            yield return new WaitForEndOfFrame();
        }
        // currentPage changes only after the animation, so input stays disabled against the old
        // page during the move.
        currentPage = pos;
        inTrans = false;
        if (del_OnChangePage != null)
            del_OnChangePage.Invoke(currentPage);
    }
}
