// Stand-in for Daikon Forge GUI (global namespace): the control kinds (sprites, labels, buttons, panels, sliders, checkbox, dropdown ...).
using System;
using UnityEngine;

public enum dfTextScaleMode
{
	None,
	ScreenResolution,
	ControlSize
}

public class dfSprite : dfControl
{
	protected string spriteName = "";
	protected float fillAmount = 1f;

	public string SpriteName
	{
		get { return spriteName; }
		set { spriteName = value; }
	}

	public float FillAmount
	{
		get { return fillAmount; }
		set { fillAmount = Mathf.Clamp01(value); }
	}
}

public class dfSlicedSprite : dfSprite
{
}

public class dfPanel : dfControl
{
}

public class dfLabel : dfControl
{
	protected string text = "";
	protected dfFontBase font;
	protected bool shadow;
	protected TextAlignment textAlignment = TextAlignment.Left;
	protected float textScale = 1f;
	protected dfTextScaleMode textScaleMode = dfTextScaleMode.None;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	/// <summary>The label's font, or the manager's default font when none is set (as Daikon Forge does).</summary>
	public dfFontBase Font
	{
		get
		{
			if (font == null)
			{
				dfGUIManager manager = GetManager();
				if (manager != null)
					return manager.DefaultFont;
			}
			return font;
		}
		set { font = value; }
	}

	public bool Shadow
	{
		get { return shadow; }
		set { shadow = value; }
	}

	public TextAlignment TextAlignment
	{
		get { return textAlignment; }
		set { textAlignment = value; }
	}

	public float TextScale
	{
		get { return textScale; }
		set { textScale = Mathf.Max(0.1f, value); }
	}

	public dfTextScaleMode TextScaleMode
	{
		get { return textScaleMode; }
		set { textScaleMode = value; }
	}

	/// <summary>A renderer that measures text in this label's font and scale.</summary>
	public dfFontRendererBase obtainRenderer(bool minimalBuild = false)
	{
		return new dfFontRendererBase(Font, TextScale);
	}
}

public class dfButton : dfControl
{
	public enum ButtonState
	{
		Default,
		Focus,
		Hover,
		Pressed,
		Disabled
	}

	protected string text = "";
	protected float textScale = 1f;
	protected bool shadow;
	protected string backgroundSprite = "";
	protected string pressedSprite = "";
	protected string focusSprite = "";
	protected ButtonState state = ButtonState.Default;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public float TextScale
	{
		get { return textScale; }
		set { textScale = Mathf.Max(0.1f, value); }
	}

	public bool Shadow
	{
		get { return shadow; }
		set { shadow = value; }
	}

	public string BackgroundSprite
	{
		get { return backgroundSprite; }
		set { backgroundSprite = value; }
	}

	public string PressedSprite
	{
		get { return pressedSprite; }
		set { pressedSprite = value; }
	}

	public string FocusSprite
	{
		get { return focusSprite; }
		set { focusSprite = value; }
	}

	public ButtonState State
	{
		get { return state; }
		set { state = value; }
	}

	public override bool CanFocus
	{
		get { return IsEnabled && IsVisible || base.CanFocus; }
		set { base.CanFocus = value; }
	}

	public override void OnMouseDown(dfMouseEventArgs args)
	{
		if (IsPressable() && state != ButtonState.Disabled)
			state = ButtonState.Pressed;
		base.OnMouseDown(args);
	}

	public override void OnMouseUp(dfMouseEventArgs args)
	{
		if (state == ButtonState.Pressed)
			state = dfGUIManager.ActiveControl == this ? ButtonState.Focus : ButtonState.Default;
		base.OnMouseUp(args);
	}
}

public class dfCheckbox : dfControl
{
	protected bool isChecked;

	public event PropertyChangedEventHandler<bool> CheckChanged;

	/// <summary>Setting a new value raises CheckChanged and sends OnCheckChanged to the object's components.</summary>
	public bool IsChecked
	{
		get { return isChecked; }
		set
		{
			if (value == isChecked)
				return;
			isChecked = value;
			Signal("OnCheckChanged", this, value);
			if (CheckChanged != null)
				CheckChanged(this, value);
		}
	}

	public override bool CanFocus
	{
		get { return IsEnabled && IsVisible || base.CanFocus; }
		set { base.CanFocus = value; }
	}

	/// <summary>A click toggles the box.</summary>
	public override void OnClick(dfMouseEventArgs args)
	{
		if (!IsPressable())
			return;
		base.OnClick(args);
		IsChecked = !IsChecked;
	}
}

/// <summary>What a slider and a scrollbar share: a value kept on its steps within its range.</summary>
public abstract class dfValueControl : dfControl
{
	protected float minValue;
	protected float maxValue = 100f;
	protected float stepSize = 1f;
	protected float scrollSize = 1f;
	protected float rawValue;

	public event PropertyChangedEventHandler<float> ValueChanged;

	public float MinValue
	{
		get { return minValue; }
		set { minValue = value; Value = rawValue; }
	}

	public float MaxValue
	{
		get { return maxValue; }
		set { maxValue = value; Value = rawValue; }
	}

	protected virtual float Upper { get { return maxValue; } }

	/// <summary>Rounded to the step size and kept within MinValue..Upper; a change raises ValueChanged and sends OnValueChanged.</summary>
	public float Value
	{
		get { return rawValue; }
		set
		{
			if (stepSize > 0f)
				value = Mathf.Round(value / stepSize) * stepSize;
			value = Mathf.Max(minValue, Mathf.Min(Upper, value));
			if (value == rawValue)
				return;
			rawValue = value;
			Signal("OnValueChanged", this, value);
			if (ValueChanged != null)
				ValueChanged(this, value);
		}
	}

	public override bool CanFocus
	{
		get { return IsEnabled && IsVisible || base.CanFocus; }
		set { base.CanFocus = value; }
	}
}

public class dfSlider : dfValueControl
{
	/// <summary>Left/Down lower the value by the scroll size, Right/Up raise it.</summary>
	public override void OnKeyDown(dfKeyEventArgs args)
	{
		if (!IsPressable())
			return;
		if (args.KeyCode == KeyCode.LeftArrow || args.KeyCode == KeyCode.DownArrow)
		{
			Value = rawValue - scrollSize;
			args.Use();
		}
		else if (args.KeyCode == KeyCode.RightArrow || args.KeyCode == KeyCode.UpArrow)
		{
			Value = rawValue + scrollSize;
			args.Use();
		}
		base.OnKeyDown(args);
	}
}

public class dfScrollbar : dfValueControl
{
	protected override float Upper { get { return maxValue - scrollSize; } }
}

public class dfScrollPanel : dfControl
{
	protected Vector2 scrollPosition;

	public Vector2 ScrollPosition
	{
		get { return scrollPosition; }
		set { scrollPosition = value; }
	}

	public override bool CanFocus
	{
		get { return IsEnabled && IsVisible || base.CanFocus; }
		set { base.CanFocus = value; }
	}
}

public class dfDropdown : dfControl
{
	protected string[] items = new string[0];
	protected int selectedIndex = -1;

	public event PropertyChangedEventHandler<int> SelectedIndexChanged;

	public string[] Items
	{
		get { return items; }
		set
		{
			items = value ?? new string[0];
			if (selectedIndex >= items.Length)
				SelectedIndex = items.Length - 1;
		}
	}

	/// <summary>Kept within -1..Items.Length-1; a change raises SelectedIndexChanged and sends OnSelectedIndexChanged.</summary>
	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			value = Mathf.Max(-1, Mathf.Min(items.Length - 1, value));
			if (value == selectedIndex)
				return;
			selectedIndex = value;
			Signal("OnSelectedIndexChanged", this, value);
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, value);
		}
	}

	public override bool CanFocus
	{
		get { return IsEnabled && IsVisible || base.CanFocus; }
		set { base.CanFocus = value; }
	}
}

public class dfListbox : dfControl
{
	public override bool CanFocus
	{
		get { return IsEnabled && IsVisible || base.CanFocus; }
		set { base.CanFocus = value; }
	}
}
