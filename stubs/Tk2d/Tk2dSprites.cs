/*
 * Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dClippedSprite) and
 * sprite collections (tk2dSpriteCollectionData, tk2dSpriteCollection, tk2dSpriteDefinition,
 * tk2dSpriteCollectionSize). Nothing is drawn: a sprite holds its collection, sprite id and name, colour,
 * scale, sorting order, dimensions and clip rect; a collection holds its sprite definitions and looks sprite
 * ids up by name.
 */
using System;
using UnityEngine;

/// <summary>One sprite of a collection: its name, and the texture region and anchor it was made from.</summary>
[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	internal Rect region;
	internal Vector2 anchor;
}

/// <summary>How many pixels of a texture make a unit, given by a camera's orthographic size and resolution.</summary>
public class tk2dSpriteCollectionSize
{
	internal float orthoSize = 1f;
	internal float width = 1f;
	internal float height = 1f;

	public static tk2dSpriteCollectionSize Default()
	{
		return new tk2dSpriteCollectionSize();
	}

	public static tk2dSpriteCollectionSize ForResolution(float orthoSize, float width, float height)
	{
		return new tk2dSpriteCollectionSize { orthoSize = orthoSize, width = width, height = height };
	}
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public string spriteCollectionName;
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	internal Texture texture;
	internal tk2dSpriteCollectionSize size;
	internal bool texturesLoaded = true;

	/// <summary>The id of the sprite with this name, or -1 when the collection has none.</summary>
	public int GetSpriteIdByName(string name)
	{
		return GetSpriteIdByName(name, -1);
	}

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
			{
				return i;
			}
		}
		return defaultValue;
	}

	internal tk2dSpriteDefinition GetDefinition(int spriteId)
	{
		if (spriteId < 0 || spriteId >= spriteDefinitions.Length)
		{
			return null;
		}
		return spriteDefinitions[spriteId];
	}

	public void UnloadTextures()
	{
		texturesLoaded = false;
	}

	public void ResetPlatformData()
	{
	}

	/// <summary>A new collection with one sprite per name, each cut from the texture at its region.</summary>
	public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size,
		string[] names, Rect[] regions, Vector2[] anchors)
	{
		GameObject go = new GameObject("SpriteCollection");
		tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
		data.spriteCollectionName = texture == null ? null : texture.name;
		data.texture = texture;
		data.size = size;
		data.spriteDefinitions = new tk2dSpriteDefinition[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			data.spriteDefinitions[i] = new tk2dSpriteDefinition { name = names[i], region = regions[i], anchor = anchors[i] };
		}
		return data;
	}
}

/// <summary>The editor-side source of a sprite collection; the scripts read the built data from it.</summary>
public class tk2dSpriteCollection : MonoBehaviour
{
	public tk2dSpriteCollectionData spriteCollection;
}

public class tk2dBaseSprite : MonoBehaviour
{
	tk2dSpriteCollectionData collection;
	int spriteId = -1;
	tk2dSpriteDefinition namedSprite;
	Color colorValue = Color.white;
	Vector3 scaleValue = new Vector3(1f, 1f, 1f);
	int sortingOrder;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
	}

	/// <summary>
	/// The definition shown: the collection's sprite when the id is valid, otherwise a definition that holds
	/// the last name passed to SetSprite (null if none was).
	/// </summary>
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			tk2dSpriteDefinition definition = collection == null ? null : collection.GetDefinition(spriteId);
			return definition ?? namedSprite;
		}
	}

	public Color color
	{
		get { return colorValue; }
		set { colorValue = value; }
	}

	public Vector3 scale
	{
		get { return scaleValue; }
		set { scaleValue = value; }
	}

	public int SortingOrder
	{
		get { return sortingOrder; }
		set { sortingOrder = value; }
	}

	/// <summary>Shows the sprite of the current collection with this name; false when the collection has none.</summary>
	public bool SetSprite(string spriteName)
	{
		return SetSprite(collection, spriteName);
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		spriteId = collection == null ? -1 : collection.GetSpriteIdByName(spriteName);
		namedSprite = new tk2dSpriteDefinition { name = spriteName };
		return spriteId != -1;
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
		namedSprite = null;
	}

	public void MakePixelPerfect()
	{
		scaleValue = new Vector3(Math.Sign(scaleValue.x) == -1 ? -1f : 1f, Math.Sign(scaleValue.y) == -1 ? -1f : 1f, 1f);
	}

	/// <summary>The local bounds of the sprite: its size scaled, around its anchor.</summary>
	public Bounds GetBounds()
	{
		Vector2 size = LocalSize();
		Vector2 anchor = LocalAnchor(size);
		Bounds bounds = new Bounds();
		Vector3 a = new Vector3(-anchor.x * scaleValue.x, -anchor.y * scaleValue.y, 0f);
		Vector3 b = new Vector3((size.x - anchor.x) * scaleValue.x, (size.y - anchor.y) * scaleValue.y, 0f);
		bounds.min = new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), 0f);
		bounds.max = new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), 0f);
		return bounds;
	}

	internal virtual Vector2 LocalSize()
	{
		tk2dSpriteDefinition definition = collection == null ? null : collection.GetDefinition(spriteId);
		return definition == null ? new Vector2(0f, 0f) : new Vector2(definition.region.width, definition.region.height);
	}

	internal virtual Vector2 LocalAnchor(Vector2 size)
	{
		tk2dSpriteDefinition definition = collection == null ? null : collection.GetDefinition(spriteId);
		return definition == null ? new Vector2(size.x / 2f, size.y / 2f) : definition.anchor;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	/// <summary>A new GameObject with a sprite made from the region of the texture.</summary>
	public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		tk2dSpriteCollectionData data = tk2dSpriteCollectionData.CreateFromTexture(texture, size,
			new string[] { "Unnamed" }, new Rect[] { region }, new Vector2[] { anchor });
		GameObject go = new GameObject(texture == null ? "Sprite" : texture.name);
		go.AddComponent<tk2dSprite>().SetSprite(data, "Unnamed");
		return go;
	}

	public void ReloadTextures()
	{
		if (Collection != null)
		{
			Collection.texturesLoaded = true;
		}
	}
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	Vector2 dimensionsValue = new Vector2(50f, 50f);

	/// <summary>Width and height of the sprite in pixels.</summary>
	public Vector2 dimensions
	{
		get { return dimensionsValue; }
		set { dimensionsValue = value; }
	}

	internal override Vector2 LocalSize()
	{
		return dimensionsValue;
	}

	internal override Vector2 LocalAnchor(Vector2 size)
	{
		return new Vector2(size.x / 2f, size.y / 2f);
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	Rect clipRect = new Rect(0f, 0f, 1f, 1f);

	/// <summary>The part of the sprite shown, in fractions of its width and height.</summary>
	public Rect ClipRect
	{
		get { return clipRect; }
		set { clipRect = value; }
	}
}
