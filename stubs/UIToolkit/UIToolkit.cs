// Replacement for UIToolkit, the sprite UI library (as customised by this project), written from
// its callers. Nothing is drawn; positions, visibility, touches, values, texts and timed
// animations work. Art is missing: every sprite has one blank placeholder size, times its scale,
// and text one placeholder glyph size. Positions are screen pixels: x from the left, y at or below
// 0 going down from the top.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Easing
{
	public static class Linear
	{
		public static float easeIn(float t) { return t; }
		public static float easeOut(float t) { return t; }
	}

	public static class Quartic
	{
		public static float easeIn(float t) { return t * t * t * t; }
		public static float easeOut(float t) { return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t); }
	}
}

public static class UI
{
	/// <summary>
	/// This stays 1 in this stub, whereas UIToolkit raises it to 2 or 4 on high-resolution screens
	/// to choose its HD art.
	/// </summary>
	public static int scaleFactor = 1;
	public static List<UIToolkit> myToolkitInstances = new List<UIToolkit>();
	public static UIToolkit firstToolkit { get { return myToolkitInstances.Count > 0 ? myToolkitInstances[0] : null; } }
	internal static readonly List<UIAnimation> animations = new List<UIAnimation>();
}

public class UIToolkit : MonoBehaviour
{
	public readonly List<UISprite> sprites = new List<UISprite>();
	public readonly List<UITextInstance> texts = new List<UITextInstance>();
	readonly Dictionary<int, UITouchableSprite> touched = new Dictionary<int, UITouchableSprite>();

	void Awake()
	{
		if (UI.myToolkitInstances.Count == 0) UI.animations.Clear();
		UI.myToolkitInstances.Add(this);
	}

	void OnDestroy() { UI.myToolkitInstances.Remove(this); }

	public UISprite addSprite(string filename, int xPos = 0, int yPos = 0)
	{
		UISprite sprite = new UISprite(this, filename);
		sprite.position = new Vector3(xPos, -yPos, 0);
		return sprite;
	}

	void Update()
	{
		if (this == UI.firstToolkit) UIAnimation.Advance();
		foreach (Touch touch in Input.touches)
		{
			Vector2 point = new Vector2(touch.position.x, Screen.height - touch.position.y);
			UITouchableSprite sprite;
			if (touch.phase == TouchPhase.Began)
			{
				sprite = TopMost(point);
				if (sprite == null) continue;
				touched[touch.fingerId] = sprite;
				sprite.highlighted = true;
				sprite.TouchBegan(point);
			}
			else if (touched.TryGetValue(touch.fingerId, out sprite))
			{
				if (touch.phase == TouchPhase.Ended)
				{
					touched.Remove(touch.fingerId);
					sprite.highlighted = false;
					sprite.TouchEnded(!sprite.hidden && sprite.Holds(point, sprite.highlightedTouchOffsets));
				}
				else sprite.TouchMoved(point);
			}
		}
		foreach (UISprite sprite in sprites.ToArray())
		{
			UIContinuousButton button = sprite as UIContinuousButton;
			if (button != null && button.highlighted) button.TouchIsDown();
			if (sprite is UISlider) ((UISlider)sprite).PlaceKnob();
		}
	}

	UITouchableSprite TopMost(Vector2 point)
	{
		UITouchableSprite top = null;
		foreach (UISprite s in sprites)
		{
			UITouchableSprite t = s as UITouchableSprite;
			if (t != null && !t.hidden && t.Holds(point, t.normalTouchOffsets) && (top == null || t.zIndex <= top.zIndex)) top = t;
		}
		return top;
	}
}

public struct UIEdgeOffsets
{
	public int top, left, bottom, right;
	public UIEdgeOffsets(int offset) : this(offset, offset, offset, offset) { }
	public UIEdgeOffsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public struct UIEdgeInsets
{
	public int top, left, bottom, right;
	public UIEdgeInsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

// A timed change of one property of a UI object, through an easing function, in game time.
class UIAnimation
{
	UIObject target;
	string property;
	float duration, elapsed;
	Func<float, float> ease;
	Action<float> apply;

	internal static void Start(UIObject target, string property, float duration, Func<float, float> ease, Action<float> apply)
	{
		UI.animations.RemoveAll(a => a.target == target && a.property == property);
		apply(0);
		UI.animations.Add(new UIAnimation { target = target, property = property, duration = duration, ease = ease, apply = apply });
	}

	internal static void Advance()
	{
		foreach (UIAnimation a in UI.animations.ToArray())
		{
			a.elapsed += Time.deltaTime;
			float t = Mathf.Clamp01(a.elapsed / a.duration);
			a.apply(a.ease(t));
			if (t >= 1) UI.animations.Remove(a);
		}
	}
}

public class UIObject
{
	public GameObject client;
	public int zIndex;
	public Vector3 eulerAngles;
	public Color color = Color.white;
	public Vector3 localPosition;
	UIObject parent;
	Vector3 ownScale = Vector3.one;
	protected float anchorX, anchorY;

	public UIObject parentUIObject
	{
		get { return parent; }
		set { Vector3 p = position; parent = value; position = p; }
	}

	public Vector3 position
	{
		get { return parent == null ? localPosition : parent.position + localPosition; }
		set { localPosition = parent == null ? value : value - parent.position; }
	}

	public float xPos { get { return position.x; } }
	public float yPos { get { return position.y; } }

	public virtual Vector3 scale { get { return ownScale; } set { ownScale = value; } }

	// A layout's scale applies to its children too.
	protected Vector3 worldScale
	{
		get { return parent is UIAbstractContainer ? Vector3.Scale(parent.worldScale, ownScale) : ownScale; }
	}

	public virtual float width { get { return 0; } }
	public virtual float height { get { return 0; } }
	public virtual bool hidden { get; set; }

	// Vertical offsets and distances come first, horizontal ones second, as the callers give them.
	// Where it shows, in screen pixels from the top left.
	public Rect frame
	{
		get { return new Rect(position.x - anchorX * width, -position.y - anchorY * height, width, height); }
	}

	internal void SetFrameOrigin(float left, float top)
	{
		position = new Vector3(left + anchorX * width, -(top + anchorY * height), position.z);
	}

	Rect Area()
	{
		return parent == null ? new Rect(0, 0, Screen.width, Screen.height) : parent.frame;
	}

	void Place(float fromLeft, float fromTop) { Rect a = Area(); SetFrameOrigin(a.x + fromLeft, a.y + fromTop); }
	float CenterX(int offset) { return (Area().width - width) / 2 + offset; }
	float CenterY(int offset) { return (Area().height - height) / 2 + offset; }
	float Right(int pixels) { return Area().width - width - pixels; }
	float Bottom(int pixels) { return Area().height - height - pixels; }

	public void pixelsFromTop(int pixels, int centerOffset = 0) { Place(CenterX(centerOffset), pixels); }
	public void pixelsFromBottom(int pixels, int centerOffset = 0) { Place(CenterX(centerOffset), Bottom(pixels)); }
	public void pixelsFromLeft(int centerOffset, int pixels) { Place(pixels, CenterY(centerOffset)); }
	public void pixelsFromRight(int centerOffset, int pixels) { Place(Right(pixels), CenterY(centerOffset)); }
	public void pixelsFromTopLeft(int top, int left) { Place(left, top); }
	public void pixelsFromTopRight(int top, int right) { Place(Right(right), top); }
	public void pixelsFromBottomLeft(int bottom, int left) { Place(left, Bottom(bottom)); }
	public void pixelsFromBottomRight(int bottom, int right) { Place(Right(right), Bottom(bottom)); }
	public void pixelsFromCenter(int yOffset, int xOffset) { Place(CenterX(xOffset), CenterY(yOffset)); }
	public void positionCenter() { pixelsFromCenter(0, 0); }
	public void positionFromBottom(float percentFromBottom, float percentFromCenter = 0)
	{
		Rect a = Area();
		pixelsFromBottom((int)(a.height * percentFromBottom), (int)(a.width * percentFromCenter));
	}

	public void alphaFromTo(float duration, float start, float target, Func<float, float> ease)
	{
		UIAnimation.Start(this, "alpha", duration, ease, t => color = new Color(color.r, color.g, color.b, start + (target - start) * t));
	}

	public void scaleFromTo(float duration, Vector3 start, Vector3 target, Func<float, float> ease)
	{
		UIAnimation.Start(this, "scale", duration, ease, t => scale = start + (target - start) * t);
	}

	public void positionTo(float duration, Vector3 target, Func<float, float> ease)
	{
		Vector3 start = position;
		UIAnimation.Start(this, "position", duration, ease, t => position = start + (target - start) * t);
	}
}

public class UISprite : UIObject
{
	public const float PlaceholderSize = 20;
	protected readonly string normalImage;
	float baseWidth = PlaceholderSize, baseHeight = PlaceholderSize;

	public UISprite(UIToolkit manager, string image)
	{
		normalImage = image;
		manager.sprites.Add(this);
	}

	public virtual string image { get { return normalImage; } }
	public override float width { get { return baseWidth * worldScale.x; } }
	public override float height { get { return baseHeight * worldScale.y; } }

	public void setSize(float width, float height) { baseWidth = width; baseHeight = height; }

	// Its position is now its centre.
	public void centerize() { anchorX = anchorY = 0.5f; }
}

public class UIProgressBar : UISprite
{
	float progress;
	public UIProgressBar(UIToolkit manager, string image) : base(manager, image) { }

	/// <summary>
	/// The rightToLeft argument is ignored here, and value is only stored. In UIToolkit the flag
	/// makes the bar fill from its right edge, and the value sets how much of the bar shows.
	/// </summary>
	public static UIProgressBar create(UIToolkit manager, string filename, int xPos, int yPos, bool rightToLeft)
	{
		UIProgressBar bar = new UIProgressBar(manager, filename);
		bar.position = new Vector3(xPos, -yPos, 0);
		return bar;
	}

	public float value { get { return progress; } set { progress = Mathf.Clamp01(value); } }
}
