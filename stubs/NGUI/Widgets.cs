// Stand-in for the UI toolkit's widgets: UIWidget (size, colour), UILabel (text), UISprite and UIAtlas.
// Nothing is drawn; the widgets only keep their state.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	// Sizes the widget to the sprite's size in its atlas.
	public void MakePixelPerfect()
	{
		var sprite = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sprite != null)
		{
			width = sprite.width;
			height = sprite.height;
		}
	}
}

public class UISpriteData
{
	public string name;
	public int width, height;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		return spriteList.Find(s => s.name == name);
	}
}
