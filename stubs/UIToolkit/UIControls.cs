// Replacement for UIToolkit's touchable sprites: buttons, toggle and state buttons, continuous
// buttons, sliders and the level progress slider. A touch is fed by the host through Input.touches.
using System;
using UnityEngine;

public class UITouchableSprite : UISprite
{
	public UIEdgeOffsets normalTouchOffsets;
	public UIEdgeOffsets highlightedTouchOffsets;
	public bool highlighted;
	protected string highlightedImage;

	public UITouchableSprite(UIToolkit manager, string image, string highlightedImage) : base(manager, image)
	{
		this.highlightedImage = highlightedImage;
	}

	public override string image { get { return highlighted ? highlightedImage : normalImage; } }

	internal bool Holds(Vector2 point, UIEdgeOffsets offsets)
	{
		Rect f = frame;
		return point.x >= f.x - offsets.left && point.x <= f.x + f.width + offsets.right
			&& point.y >= f.y - offsets.top && point.y <= f.y + f.height + offsets.bottom;
	}

	internal virtual void TouchBegan(Vector2 point) { }
	internal virtual void TouchMoved(Vector2 point) { }
	internal virtual void TouchEnded(bool inside) { }
}

public class UIButton : UITouchableSprite
{
	public event Action<UIButton> onTouchDown;
	public event Action<UIButton> onTouchUp;
	public event Action<UIButton> onTouchUpInside;
	public bool autoRefreshPositionOnScaling;

	public UIButton(UIToolkit manager, string image, string highlightedImage) : base(manager, image, highlightedImage) { }

	public static UIButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos = 0, int yPos = 0)
	{
		UIButton button = new UIButton(manager, filename, highlightedFilename);
		button.position = new Vector3(xPos, -yPos, 0);
		return button;
	}

	public static UIButton create(string filename, string highlightedFilename, int xPos, int yPos)
	{
		return create(UI.firstToolkit, filename, highlightedFilename, xPos, yPos);
	}

	internal override void TouchBegan(Vector2 point) { if (onTouchDown != null) onTouchDown(this); }

	internal override void TouchEnded(bool inside)
	{
		if (onTouchUp != null) onTouchUp(this);
		if (inside && onTouchUpInside != null) onTouchUpInside(this);
	}
}

public class UIContinuousButton : UIButton
{
	public event Action<UIButton> onTouchIsDown;

	public UIContinuousButton(UIToolkit manager, string image, string highlightedImage) : base(manager, image, highlightedImage) { }

	public static new UIContinuousButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos)
	{
		UIContinuousButton button = new UIContinuousButton(manager, filename, highlightedFilename);
		button.position = new Vector3(xPos, -yPos, 0);
		return button;
	}

	internal void TouchIsDown() { if (onTouchIsDown != null) onTouchIsDown(this); }
}

public class UIToggleButton : UITouchableSprite
{
	public event Action<UIToggleButton, bool> onToggle;
	public bool selected;
	readonly string selectedImage;

	public UIToggleButton(UIToolkit manager, string image, string selectedImage, string highlightedImage) : base(manager, image, highlightedImage)
	{
		this.selectedImage = selectedImage;
	}

	public static UIToggleButton create(UIToolkit manager, string filename, string selectedFilename, string highlightedFilename, int xPos = 0, int yPos = 0)
	{
		UIToggleButton button = new UIToggleButton(manager, filename, selectedFilename, highlightedFilename);
		button.position = new Vector3(xPos, -yPos, 0);
		return button;
	}

	public override string image { get { return highlighted ? highlightedImage : selected ? selectedImage : normalImage; } }

	internal override void TouchEnded(bool inside)
	{
		if (!inside) return;
		selected = !selected;
		if (onToggle != null) onToggle(this, selected);
	}
}

public class UIStateButton : UIButton
{
	public event Action<UIStateButton, int> onStateChange;
	public int state;
	readonly string[] images, highlightedImages;

	public UIStateButton(UIToolkit manager, string[] images, string[] highlightedImages) : base(manager, images[0], highlightedImages[0])
	{
		this.images = images;
		this.highlightedImages = highlightedImages;
	}

	public static UIStateButton create(UIToolkit manager, string[] filenames, string[] highlightedFilenames, int xPos = 0, int yPos = 0)
	{
		UIStateButton button = new UIStateButton(manager, filenames, highlightedFilenames);
		button.position = new Vector3(xPos, -yPos, 0);
		return button;
	}

	public override string image { get { return highlighted ? highlightedImages[state] : images[state]; } }

	internal override void TouchEnded(bool inside)
	{
		base.TouchEnded(inside);
		if (!inside) return;
		state = (state + 1) % images.Length;
		if (onStateChange != null) onStateChange(this, state);
	}
}

public enum UISliderLayout { Horizontal, Vertical, lrtd, lrbt }

// A track that is touched, and its knob that shows the value (0 to 1): vertical layouts count
// from the bottom, horizontal ones from the left.
public class UISlider : UITouchableSprite
{
	readonly UISliderLayout layout;
	public readonly UISprite knob;
	public bool reverseTween;
	float current;

	public UISlider(UIToolkit manager, string knobFilename, string trackFilename, UISliderLayout layout) : base(manager, trackFilename, trackFilename)
	{
		this.layout = layout;
		knob = new UISprite(manager, knobFilename);
		knob.centerize();
	}

	public static UISlider create(UIToolkit manager, string knobFilename, string trackFilename, int xPos, int yPos, UISliderLayout layout, int knobDepth = 1, bool reverseTween = false)
	{
		return Made(new UISlider(manager, knobFilename, trackFilename, layout), xPos, yPos, knobDepth, reverseTween);
	}

	protected static T Made<T>(T slider, int xPos, int yPos, int knobDepth, bool reverseTween) where T : UISlider
	{
		slider.position = new Vector3(xPos, -yPos, 0);
		slider.knob.zIndex = slider.zIndex - knobDepth;
		slider.reverseTween = reverseTween;
		slider.PlaceKnob();
		return slider;
	}

	public bool vertical { get { return layout != UISliderLayout.Horizontal; } }

	public float value
	{
		get { return current; }
		set { current = Mathf.Clamp01(value); PlaceKnob(); }
	}

	public override bool hidden { get { return base.hidden; } set { base.hidden = value; knob.hidden = value; } }

	internal void PlaceKnob()
	{
		Rect f = frame;
		knob.position = vertical ? new Vector3(f.x + f.width / 2, -(f.y + f.height * (1 - current)), 0) : new Vector3(f.x + f.width * current, -(f.y + f.height / 2), 0);
	}

	internal override void TouchBegan(Vector2 point) { TouchMoved(point); }

	internal override void TouchMoved(Vector2 point)
	{
		Rect f = frame;
		value = vertical ? (f.y + f.height - point.y) / f.height : (point.x - f.x) / f.width;
	}
}

public class UILevelProgress : UISlider
{
	public UILevelProgress(UIToolkit manager, string knobFilename, string trackFilename, UISliderLayout layout) : base(manager, knobFilename, trackFilename, layout) { }

	public static new UILevelProgress create(UIToolkit manager, string knobFilename, string trackFilename, int xPos, int yPos, UISliderLayout layout, int knobDepth = 1, bool reverseTween = false)
	{
		return Made(new UILevelProgress(manager, knobFilename, trackFilename, layout), xPos, yPos, knobDepth, reverseTween);
	}
}
