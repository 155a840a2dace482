// Replacement for UIToolkit's layouts and text: containers that line their children up, and text
// instances whose size follows their text (one placeholder glyph size).
using System.Collections.Generic;
using UnityEngine;

public class UIAbstractContainer : UIObject
{
	public enum UIContainerAlignMode { Left, Center, Right }
	public enum UIContainerVerticalAlignMode { Top, Center, Bottom }

	public UIContainerAlignMode alignMode;
	public UIContainerVerticalAlignMode verticalAlignMode;
	public UIEdgeInsets edgeInsets;
	protected readonly List<UIObject> children = new List<UIObject>();
	readonly int spacing;
	readonly bool horizontal;
	bool isHidden;

	protected UIAbstractContainer(int spacing, bool horizontal)
	{
		this.spacing = spacing;
		this.horizontal = horizontal;
	}

	public void addChild(params UISprite[] sprites)
	{
		foreach (UISprite s in sprites)
		{
			s.parentUIObject = this;
			children.Add(s);
		}
		layoutChildren();
	}

	public override Vector3 scale { get { return base.scale; } set { base.scale = value; layoutChildren(); } }

	public override bool hidden
	{
		get { return isHidden; }
		set { isHidden = value; foreach (UIObject c in children) c.hidden = value; }
	}

	float Along(UIObject o) { return horizontal ? o.width : o.height; }
	float Across(UIObject o) { return horizontal ? o.height : o.width; }

	float ContentAlong()
	{
		float total = 0;
		foreach (UIObject c in children) total += Along(c);
		return total + spacing * System.Math.Max(0, children.Count - 1);
	}

	float ContentAcross()
	{
		float most = 0;
		foreach (UIObject c in children) most = System.Math.Max(most, Across(c));
		return most;
	}

	public override float width { get { return (horizontal ? ContentAlong() : ContentAcross()) + edgeInsets.left + edgeInsets.right; } }
	public override float height { get { return (horizontal ? ContentAcross() : ContentAlong()) + edgeInsets.top + edgeInsets.bottom; } }

	public void matchSizeToContentSize() { layoutChildren(); }

	// Children side by side (or one under another) with the spacing, aligned across as set.
	void layoutChildren()
	{
		Rect f = frame;
		float along = horizontal ? edgeInsets.left : edgeInsets.top;
		float room = ContentAcross();
		int mode = horizontal ? (int)verticalAlignMode : (int)alignMode;
		foreach (UIObject c in children)
		{
			float across = (room - Across(c)) * mode / 2f + (horizontal ? edgeInsets.top : edgeInsets.left);
			if (horizontal) c.SetFrameOrigin(f.x + along, f.y + across);
			else c.SetFrameOrigin(f.x + across, f.y + along);
			along += Along(c) + spacing;
		}
	}
}

public class UIHorizontalLayout : UIAbstractContainer
{
	public UIHorizontalLayout(int spacing) : base(spacing, true) { }
}

public class UIVerticalLayout : UIAbstractContainer
{
	public UIVerticalLayout(int spacing) : base(spacing, false) { }
}

/// <summary>
/// Empty here, so it holds no children and scrolls nothing, unlike UIToolkit's scrollable layout.
/// </summary>
public class UIScrollableVerticalLayout { }

public enum UITextAlignMode { Left, Center, Right }
public enum UITextVerticalAlignMode { Top, Center, Bottom, Baseline }

public class UIText
{
	readonly UIToolkit manager;

	/// <summary>
	/// The font and texture files are ignored, and sizes come from UITextInstance's fixed glyph
	/// size, whereas UIToolkit reads glyph metrics from the font file.
	/// </summary>
	public UIText(UIToolkit manager, string fontFilename, string textureFilename) { this.manager = manager; }

	public UITextInstance addTextInstance(string text, float xPos = 0, float yPos = 0)
	{
		UITextInstance instance = new UITextInstance(text);
		instance.position = new Vector3(xPos, -yPos, 0);
		manager.texts.Add(instance);
		return instance;
	}
}

public class UITextInstance : UIObject
{
	public const float GlyphWidth = 10, GlyphHeight = 20;
	public string text;
	public float textScale = 1;
	UITextAlignMode align;
	UITextVerticalAlignMode verticalAlign;

	public UITextInstance(string text) { this.text = text; }

	public UITextAlignMode alignMode { get { return align; } set { align = value; anchorX = (int)value / 2f; } }
	public UITextVerticalAlignMode verticalAlignMode
	{
		get { return verticalAlign; }
		set { verticalAlign = value; anchorY = value == UITextVerticalAlignMode.Baseline ? 1 : (int)value / 2f; }
	}

	string[] Lines() { return (text ?? "").Split('\n'); }

	public override float width
	{
		get
		{
			int longest = 0;
			foreach (string line in Lines()) longest = System.Math.Max(longest, line.Length);
			return longest * GlyphWidth * textScale * worldScale.x;
		}
	}

	public override float height { get { return Lines().Length * GlyphHeight * textScale * worldScale.y; } }
}
