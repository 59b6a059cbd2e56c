/*
 * Drag and drop for vault-screen cells. Each cell is linked as a drop target only to cells of the
 * other grid, and a drag from an empty cell is cancelled. A finished drag from the source cell
 * calls VaultPop for vault cells or VaultPush for player cells. When the move cannot be made,
 * DragCancelPublic puts the cell's icon back.
 */
using UnityEngine;
using System.Collections.Generic;
using AE;

public class VaultItemDragndrop : AEDragnDropItem
{
    /// <summary>
    /// Cells on each side are kept so every new cell can link both ways with all cells already on
    /// the other side; vault cells go in invDnd and player cells in eqDnd.
    /// </summary>
    private static List<AEDragnDropItem> eqDnd = new List<AEDragnDropItem>();
    private static List<AEDragnDropItem> invDnd = new List<AEDragnDropItem>();
    private VaultItemUI vuiItem;

    protected override void Awake()
    {
        base.Awake();
        vuiItem = GetComponent<VaultItemUI>();

        if (vuiItem.isVault)
        {
            invDnd.Add(this);
            foreach (var prev in eqDnd)
            {
                if (!targets.Contains(prev))
                    targets.Add(prev);
                if (!prev.targets.Contains(this))
                    prev.targets.Add(this);
            }
        }
        else
        {
            eqDnd.Add(this);
            foreach (var prev in invDnd)
            {
                if (!targets.Contains(prev))
                    targets.Add(prev);
                if (!prev.targets.Contains(this))
                    prev.targets.Add(this);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Destroying any one cell empties both lists, so only cells that awaken afterwards are
        // linked with each other.
        if (eqDnd.Count != 0) eqDnd.Clear();
        if (invDnd.Count != 0) invDnd.Clear();
    }

    protected override void DragStart()
    {
        base.DragStart();
        vuiItem.AutoSelect();

        if (vuiItem.isVault)
        {
            if (!vuiItem.HasItem)
            {
                CancelDrag();
                return;
            }

            // The cell's own icon is hidden while the dragged sprite shows the item.
            vuiItem.icon.GetComponent<Renderer>().enabled = false;
            (dragItem.GetComponent<Renderer>() as SpriteRenderer).SetSplitSprite(vuiItem.Item.icon.GetSpriteIconByItemType(vuiItem.Item.itemType));
        }
        else
        {
            if (!vuiItem.HasItem)
            {
                CancelDrag();
                return;
            }
            
            vuiItem.icon.GetComponent<Renderer>().enabled = false;
            (dragItem.GetComponent<Renderer>() as SpriteRenderer).SetSplitSprite(vuiItem.Item.icon.GetSpriteIconByItemType(vuiItem.Item.itemType));
        }
    }

    protected override void DragEnd(bool isSource)
    {
        base.DragEnd(isSource);
        // Only the source cell starts the move, and its side decides the direction.
        if (isSource)
        {

            if (vuiItem.isVault)
            {
                SceneVault.self.VaultPop(vuiItem);
            }
            else
            {
                SceneVault.self.VaultPush(vuiItem);
            }
        }
    }

    protected override void DragCancel()
    {
        base.DragCancel();

        if (!vuiItem.HasItem)
            return;

        if (vuiItem.isVault)
        {
            vuiItem.AutoSelect();
            vuiItem.icon.GetComponent<Renderer>().enabled = true;
        }
        else
        {
            vuiItem.icon.GetComponent<Renderer>().enabled = true;
        }
    }

    public void DragCancelPublic(){
        DragCancel();
    }
}
