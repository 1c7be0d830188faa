// Stand-in for Futile, the game's 2D renderer: nodes keep their values and nothing is drawn. Missing art is a blank 32x32 placeholder, so any named element is there.
using System.Collections.Generic;
using UnityEngine;

public class Futile
{
    public static FAtlasManager atlasManager = new();
}

public class FAtlasManager
{
    public bool DoesContainElementWithName(string name) => !string.IsNullOrEmpty(name);
    public FAtlasElement GetElementWithName(string name) => new(name);
}

public class FAtlasElement(string name)
{
    public string name = name;
    public Vector2 sourceSize = new(32f, 32f);
}

public class FNode
{
    public float x, y;
    public bool isVisible = true;
    public FContainer container;
    public void SetPosition(float x, float y) => (this.x, this.y) = (x, y);
}

public class FContainer : FNode
{
    public readonly List<FNode> children = [];
    public void AddChild(FNode node)
    {
        node.container?.children.Remove(node);
        children.Add(node);
        node.container = this;
    }
    public void HandleAddedToContainer(FContainer container) => container.AddChild(this);
    public void MoveToFront() => container?.AddChild(this);
    public void MoveToBack()
    {
        if (container == null) return;
        container.children.Remove(this);
        container.children.Insert(0, this);
    }
}

public class FSprite(string elementName) : FNode
{
    public FAtlasElement element = Futile.atlasManager.GetElementWithName(elementName);
    public float scale = 1f;
    public Color color = Color.white;
    public float width => element.sourceSize.x * scale;
    public float height => element.sourceSize.y * scale;
}

public class FLabel(string fontName, string text) : FNode
{
    public string fontName = fontName, text = text;
    public Color color = Color.white;
    public float anchorX = 0.5f;
    /// <summary>
    /// This stub sizes the rectangle at 6 units per character and 15 high, whatever the font.
    /// Futile measures it from the font's glyphs.
    /// </summary>
    public Rect textRect => new(0f, 0f, text.Length * 6f, 15f);
}
