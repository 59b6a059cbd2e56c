// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dClippedSprite), its text mesh,
// sprite collections and definitions: they hold the sprite, colour, scale, flip, dimensions and clip region that the game
// sets. No art is served, so a collection knows every sprite name asked of it (a blank definition), as Resources does.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
    public int materialId;
    // centre and size of the sprite's mesh, in local units
    public Vector3[] boundsData = new Vector3[] { Vector3.zero, Vector3.zero };

    public Bounds GetBounds()
    {
        return new Bounds(boundsData[0], boundsData[1]);
    }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

    public int GetSpriteIdByName(string name)
    {
        int id = spriteDefinitions.FindIndex(d => d.name == name);
        if (id < 0)
        {
            spriteDefinitions.Add(new tk2dSpriteDefinition { name = name });
            id = spriteDefinitions.Count - 1;
        }
        return id;
    }
}

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] tk2dSpriteCollectionData collection;
    [SerializeField] int _spriteId;
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;

    public tk2dSpriteCollectionData Collection
    {
        get
        {
            if (collection == null)
                collection = gameObject.AddComponent<tk2dSpriteCollectionData>();
            return collection;
        }
        set { collection = value; }
    }

    public tk2dSpriteDefinition CurrentSprite
    {
        get { return Collection.spriteDefinitions.Count > _spriteId ? Collection.spriteDefinitions[_spriteId] : null; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public bool FlipX
    {
        get { return _scale.x < 0; }
        set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
    }

    public bool FlipY
    {
        get { return _scale.y < 0; }
        set { _scale.y = value ? -Mathf.Abs(_scale.y) : Mathf.Abs(_scale.y); }
    }

    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return CurrentSprite;
    }

    /// <summary>
    /// Always true here, since an unknown name gets a blank definition; tk2d returns false and logs
    /// an error for a name its collection lacks.
    /// </summary>
    public bool SetSprite(string spriteName)
    {
        _spriteId = Collection.GetSpriteIdByName(spriteName);
        return true;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        _spriteId = newSpriteId;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions { get; set; } = new Vector2(50f, 50f);
    public bool BorderOnly { get; set; }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    public Vector2 clipBottomLeft { get; set; } = Vector2.zero;
    public Vector2 clipTopRight { get; set; } = Vector2.one;

    public Rect ClipRect
    {
        get { return new Rect(clipBottomLeft.x, clipBottomLeft.y, clipTopRight.x - clipBottomLeft.x, clipTopRight.y - clipBottomLeft.y); }
        set
        {
            clipBottomLeft = new Vector2(value.x, value.y);
            clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
        }
    }
}

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class tk2dTextMesh : MonoBehaviour
{
    public Color color { get; set; } = Color.white;
}
