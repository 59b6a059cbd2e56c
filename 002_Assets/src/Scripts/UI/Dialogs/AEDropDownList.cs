/*
 * Implements a drop-down list out of a tk2d sliced background, a BoxCollider2D and one TextMeshPro
 * label per visible row. When folded it lays out one row showing the selected item. Unfolding sets
 * the row count to the number of items, and init resizes the background and collider to match. The
 * SelectedIndex setter rebuilds the labels. Mouse callbacks record which row was pressed, and a
 * release unfolds the list or folds it back onto the pressed row. Update folds the list on a press
 * outside it and, for long scrollable lists, drags it vertically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AEDropDownList : MonoBehaviour
{
    //PARAMS
    public tk2dSlicedSprite background;
    public TMPro.TextMeshPro itemSample; //needs to be linked with a prefab
    public Vector2 size_pixels = new Vector2(8, 2); //in pixels
    public Vector2 margins_pixels = new Vector2(1, 1);
    public Color color_normal = Color.white;
    public Color color_pressed = Color.yellow;
    public Color color_selected = Color.red;
    public Transform arrow;
    public bool localized = false; //if we want labels to be find with LocalLang.findTextWithStringId function
    public bool scrollable = false;
    public AE.voidInt del_OnSelectedIndexChanged;

    [SerializeField] int selectedIndex = 0;
    public int SelectedIndex {
        get {
            // Clamps the serialized value against the item count before returning it.
            return Mathf.Clamp(selectedIndex, 0, items.Length);
        }
        set {
            int selected = Mathf.Clamp(value, 0, items.Length);
            int old = selectedIndex;
            selectedIndex = selected;
            // The callback fires only when the clamped value differs, but the labels are
            // regenerated on every set.
            if (del_OnSelectedIndexChanged != null && old != selected)
                del_OnSelectedIndexChanged(selected);
            generate_text_meshes();
        }
    }
    public string SelectedValue {
        // Reads the raw field without the getter's clamp.
        get { return items[selectedIndex]; }
    }

    [SerializeField] string[] items = new string[1] { "placeholder" };
    [HideInInspector]
    [SerializeField] List<TMPro.TextMeshPro> textMeshes = new List<TMPro.TextMeshPro>();
    public int scrollMinItemsCount = 100;

    BoxCollider2D collider;
    int indexDown = 0;
    /// <summary>
    /// Number of rows currently laid out: 1 while folded, items.Length while unfolded.
    /// </summary>
    int itemsCount = 1;
    bool focused = false;
    Vector2 itemSize;
    bool downInside = false;
    Camera cam;
    Vector3 iniPos;
    Vector3 deltaPos = Vector3.zero;
    Vector3 lastMousePos = new Vector3();
    Vector3 onDownPos;

    bool DidScroll {
        // True once the list has moved more than one row height (size_pixels.y converted to units)
        // since the press recorded in OnMouseDown.
        get { return Mathf.Abs(onDownPos.y - transform.localPosition.y) > size_pixels.y * R.pixelToUnitCoef; }
    }

    bool _folded = true;
    bool Folded {
        get {
            return _folded;
        }
        set {
            _folded = value;
            // Update only reacts while unfolded.
            focused = !_folded;
            if (_folded) {
                itemsCount = 1;
                init();
                // Commits the pressed row as the selection, and the setter rebuilds the labels for
                // the new row count.
                SelectedIndex = indexDown;
                // Undoes any scrolling by returning to the position saved in Awake.
                transform.localPosition = iniPos;
            }
            else {
                itemsCount = items.Length;
                init();
                SelectedIndex = indexDown;
            }
        }
    }

    void Reset()
    {
        init();
    }
    // Use this for initialization
    void Awake()
    {
        //try to find parent camera
        Transform depthTrans = transform;
        // Walks up from this object and stops at the first Camera found, which getSelectedItem
        // needs to map the cursor.
        while (cam == null && depthTrans != null) {
            cam = depthTrans.GetComponent<Camera>();
            depthTrans = depthTrans.parent;
        }
        if (cam == null)
            AE.Utils.print("Dropdownlist didn't find a parent camera!");
        // Baseline for the scroll clamp and the position restored on folding.
        iniPos = transform.localPosition;
        init();
        generate_text_meshes();
    }

    void Update()
    {
        if (focused) {
            if (Input.GetMouseButtonDown(0)) {
                // A press for which downInside is not set closes the open list, keeping indexDown
                // as the selection.
                if (!downInside && !Folded) //protection from feedback 
                    Folded = true;
                lastMousePos = Input.mousePosition;
                deltaPos = Vector3.zero;
            }
            else if (Input.GetMouseButton(0)) {
                // Dragging only applies to scrollable lists with at least scrollMinItemsCount
                // items.
                if (scrollable && items.Length >= scrollMinItemsCount) {
                    Vector3 pos = transform.localPosition;
                    // The list may rise from iniPos by at most all rows but one plus both margins.
                    // For example, a 30-pixel row, 5-pixel margins and 120 items allow 30*119+10 =
                    // 3580 pixels, times R.pixelToUnitCoef.
                    pos.y = Mathf.Clamp(pos.y + deltaPos.y * R.pixelToUnitCoef, iniPos.y, iniPos.y + (itemSize.y * (itemsCount - 1) + margins_pixels.y * 2) * R.pixelToUnitCoef);
                    transform.localPosition = pos;
                    // The delta is stored after moving, so each frame applies the previous frame's
                    // mouse motion.
                    deltaPos = Input.mousePosition - lastMousePos;
                    lastMousePos = Input.mousePosition;
                }
            }
        }
    }

    void OnMouseDown()
    {
        if (!tk2dUIManager.Instance.InputEnabled)
            return;

        downInside = true;
        // Start point for DidScroll.
        onDownPos = transform.localPosition;
        if (focused && !Folded) {
            // Restores the previously pressed label to its selected or normal colour before
            // highlighting the new one.
            textMeshes[indexDown].color = indexDown == selectedIndex ? color_selected : color_normal;
            indexDown = getSelectedItem();
            textMeshes[indexDown].color = color_pressed;
        }
    }

    void OnMouseUp() {
        if (!tk2dUIManager.Instance.InputEnabled)
            return;
        downInside = false;
    }

    void OnMouseUpAsButton()
    {
        if (!tk2dUIManager.Instance.InputEnabled)
            return;

        //unfold the list, or fold it back when the pressed item is released without scrolling
        if (Folded) {
            Folded = false;
        }
        else {
            int item = getSelectedItem();
            // Folds only when released over the same row that was pressed and the list was not
            // dragged; otherwise it stays open.
            if (item == indexDown && !DidScroll)
                Folded = true;
        }
    }

    void init()
    {
        if(collider==null)
            collider = GetComponent<Collider2D>() as BoxCollider2D;
        //force size nonnegative
        size_pixels.x = Mathf.Abs(size_pixels.x);
        size_pixels.y = Mathf.Abs(size_pixels.y);
        margins_pixels.x = Mathf.Abs(margins_pixels.x);
        margins_pixels.y = Mathf.Abs(margins_pixels.y);
        //itemSize
        itemSize = new Vector2(size_pixels.x - margins_pixels.x * 2, size_pixels.y - margins_pixels.y * 2);
        //background
        background.dimensions = new Vector2(size_pixels.x, itemSize.y * itemsCount + margins_pixels.y * 2);
        //collider
        collider.offset = new Vector2(0, -0.5f*(itemSize.y * itemsCount + margins_pixels.y * 2)) * R.pixelToUnitCoef;
        collider.size = new Vector2(size_pixels.x - margins_pixels.x * 2, itemSize.y * itemsCount) * R.pixelToUnitCoef;
        //textItem
        itemSample.transform.localPosition = new Vector3(R.pixelToUnitCoef * -(0.5f * itemSize.x), R.pixelToUnitCoef * -(margins_pixels.y + 0.5f * itemSize.y), 0);
        itemSample.color = color_normal;
        itemSample.text = items[0];
        //arrow
        if (arrow != null)
            arrow.localPosition = new Vector3(R.pixelToUnitCoef * (0.5f * itemSize.x - margins_pixels.y-10), R.pixelToUnitCoef * -(margins_pixels.y + 0.5f * itemSize.y), -0.001f);
    }
    //generate TextItems based on items string array
    void generate_text_meshes()
    {
        init();
        //add missing items
        while (itemsCount > textMeshes.Count) {
            // The first label is itemSample itself and the rest are clones of it.
            TMPro.TextMeshPro newText = textMeshes.Count == 0 ? itemSample : GameObject.Instantiate(itemSample);
            newText.transform.parent = transform;
            // Row n is centred at -(margin + (n+0.5)*row height) pixels, for example -(5 + 2.5*30)
            // = -80 for n=2.
            newText.transform.localPosition = new Vector3(R.pixelToUnitCoef * -(0.5f * itemSize.x), R.pixelToUnitCoef * -(margins_pixels.y + (textMeshes.Count + 0.5f) * itemSize.y), 0);
            textMeshes.Add(newText);
        }
        //remove extra items
        while (itemsCount < textMeshes.Count) {
            TMPro.TextMeshPro last = textMeshes[textMeshes.Count - 1];
            // Destroy is used in play mode, and DestroyImmediate in edit mode, where Destroy
            // cannot be used.
            if (Application.isPlaying) GameObject.Destroy(last.gameObject);
            else GameObject.DestroyImmediate(last.gameObject);
            textMeshes.RemoveAt(textMeshes.Count - 1);
        }
        //set items text
        for (int i = 0; i < textMeshes.Count; i++) {
            // While folded, every label shows the selected item, although only label 0 is
            // rendered.
            textMeshes[i].text = localized ? LocalLang.findTextWithStringId(items[Folded ? selectedIndex : i]) : items[Folded ? selectedIndex : i];
            if (i != 0)
                textMeshes[i].GetComponent<Renderer>().enabled = !Folded;
            textMeshes[i].color = Folded ? color_normal : (i == selectedIndex ? color_selected : color_normal);
        }
        //arrow
        if (arrow != null)
            arrow.eulerAngles = new Vector3(0, 0, itemsCount > 1 ? 180 : 90);
    }

    int getSelectedItem()
    {
        // Maps the cursor into local space and divides its distance below the pivot by the row
        // height (collider height / items.Length). For example, 75 pixels down with 30-pixel rows
        // gives floor(2.5) = 2.
        return Mathf.Clamp(Mathf.FloorToInt(Mathf.Abs(transform.InverseTransformPoint(cam.ScreenToWorldPoint(Input.mousePosition)).y) / (collider.size.y / items.Length)), 0, items.Length - 1);
    }

    public void SetItems(string[] items, int selected = 0)
    {
        // A null or empty array keeps the old items, and the index is stored unclamped without
        // firing the change callback.
        if (items != null && items.Length > 0)
            this.items = items;
        selectedIndex = selected;
        generate_text_meshes();
    }
}
