// Stand-in for Daikon Forge GUI (global namespace): the base control; holds what the code sets, raises its events and sends its messages when pressed.
using System;
using UnityEngine;

[Flags]
public enum dfAnchorStyle
{
	None = 0,
	Top = 1,
	Bottom = 2,
	Left = 4,
	Right = 8,
	All = 15,
	CenterHorizontal = 64,
	CenterVertical = 128,
	Proportional = 256
}

public enum dfPivotPoint
{
	TopLeft,
	TopCenter,
	TopRight,
	MiddleLeft,
	MiddleCenter,
	MiddleRight,
	BottomLeft,
	BottomCenter,
	BottomRight
}

public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);
public delegate void KeyPressHandler(dfControl control, dfKeyEventArgs keyEvent);
public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

public class dfControlEventArgs
{
	public dfControlEventArgs(dfControl source)
	{
		Source = source;
	}

	public dfControl Source { get; internal set; }
	public bool Used { get; private set; }

	public void Use()
	{
		Used = true;
	}
}

public class dfMouseEventArgs : dfControlEventArgs
{
	public dfMouseEventArgs(dfControl source) : base(source)
	{
	}
}

public class dfKeyEventArgs : dfControlEventArgs
{
	public dfKeyEventArgs(dfControl source, KeyCode key, bool control, bool shift, bool alt) : base(source)
	{
		KeyCode = key;
	}

	public KeyCode KeyCode { get; set; }
}

/// <summary>
/// A GUI control: a component that keeps its visibility, state, size and position (in GUI pixels, stored in the
/// transform's local position scaled by the manager's pixel size, as Daikon Forge does). Nothing is drawn.
/// Press() is a player's tap: the focus (if the control can take it), MouseDown, MouseUp, then Click; MouseDown and Click
/// are raised as events and sent as messages (OnMouseDown/OnClick) to the other components on the control's own object.
/// Only a tap needs a shown control: a direct OnMouseDown/OnClick call raises the event, as in Daikon Forge.
/// </summary>
public class dfControl : MonoBehaviour
{
	protected bool isVisible = true;
	protected bool isEnabled = true;
	protected bool isInteractive = true;
	protected bool canFocus;
	protected float opacity = 1f;
	protected Vector2 size;
	protected int zOrder;
	protected dfAnchorStyle anchor = dfAnchorStyle.Top | dfAnchorStyle.Left;
	protected dfPivotPoint pivot = dfPivotPoint.TopLeft;
	private Vector3 position;
	private Vector3 positionLocal;

	public event MouseEventHandler MouseDown;
	public event MouseEventHandler Click;
	public event KeyPressHandler KeyDown;

	/// <summary>The control's own visibility flag (not the GameObject's active flag).</summary>
	public bool IsVisible
	{
		get { return isVisible; }
		set { isVisible = value; }
	}

	public bool IsEnabled
	{
		get { return isEnabled; }
		set { isEnabled = value; }
	}

	/// <summary>False: the control lets taps through (a player's Press does nothing).</summary>
	public bool IsInteractive
	{
		get { return isInteractive; }
		set { isInteractive = value; }
	}

	public virtual bool CanFocus
	{
		get { return canFocus && IsInteractive; }
		set { canFocus = value; }
	}

	public float Opacity
	{
		get { return opacity; }
		set { opacity = Mathf.Clamp01(value); }
	}

	public Vector2 Size
	{
		get { return size; }
		set { size = new Vector2(Mathf.Max(0f, value.x), Mathf.Max(0f, value.y)); }
	}

	public float Width
	{
		get { return size.x; }
		set { Size = new Vector2(value, size.y); }
	}

	public float Height
	{
		get { return size.y; }
		set { Size = new Vector2(size.x, value); }
	}

	public int ZOrder
	{
		get { return zOrder; }
		set { zOrder = value; }
	}

	public dfAnchorStyle Anchor
	{
		get { return anchor; }
		set { anchor = value; }
	}

	public dfPivotPoint Pivot
	{
		get { return pivot; }
		set { pivot = value; }
	}

	/// <summary>The control on the parent object, if any.</summary>
	public dfControl Parent
	{
		get
		{
			Transform p = transform.parent;
			return p == null ? null : p.GetComponent<dfControl>();
		}
	}

	/// <summary>Position in GUI pixels relative to the parent (y up, as Daikon Forge's Position).</summary>
	public Vector3 Position
	{
		get
		{
			Vector3 local = transform.localPosition;
			if (local.x != positionLocal.x || local.y != positionLocal.y || local.z != positionLocal.z)
			{
				position = local / PixelsToUnits();
				positionLocal = local;
			}
			return position;
		}
		set
		{
			position = value;
			positionLocal = value * PixelsToUnits();
			transform.localPosition = positionLocal;
		}
	}

	/// <summary>Position from the parent's upper-left corner (y down).</summary>
	public Vector3 RelativePosition
	{
		get
		{
			Vector3 p = Position;
			return new Vector3(p.x, -p.y, p.z);
		}
		set { Position = new Vector3(value.x, -value.y, value.z); }
	}

	public dfGUIManager GetManager()
	{
		return GetComponentInParent<dfGUIManager>();
	}

	private float PixelsToUnits()
	{
		dfGUIManager manager = GetManager();
		return manager != null ? manager.PixelsToUnits() : 2f / 600f;
	}

	/// <summary>Nothing is drawn: there is nothing to rebuild.</summary>
	public void Invalidate()
	{
	}

	/// <summary>Nothing is laid out: anchors are kept, not applied.</summary>
	public void PerformLayout()
	{
	}

	public void Focus()
	{
		if (!CanFocus || !IsPressable())
			return;
		dfGUIManager.SetFocus(this);
	}

	/// <summary>A player's tap on the control (the host's `press NAME`): the focus if it can take it, MouseDown, MouseUp, Click.</summary>
	public void Press()
	{
		if (!IsInteractive || !IsPressable())
			return;
		Focus();
		dfMouseEventArgs args = new dfMouseEventArgs(this);
		OnMouseDown(args);
		OnMouseUp(args);
		OnClick(args);
	}

	public virtual void OnMouseDown(dfMouseEventArgs args)
	{
		args = args ?? new dfMouseEventArgs(this);
		Signal("OnMouseDown", this, args);
		if (MouseDown != null)
			MouseDown(this, args);
	}

	/// <summary>The press ends (a button leaves its pressed state).</summary>
	public virtual void OnMouseUp(dfMouseEventArgs args)
	{
	}

	public virtual void OnClick(dfMouseEventArgs args)
	{
		args = args ?? new dfMouseEventArgs(this);
		Signal("OnClick", this, args);
		if (Click != null)
			Click(this, args);
	}

	public virtual void OnKeyDown(dfKeyEventArgs args)
	{
		if (!IsPressable())
			return;
		Signal("OnKeyDown", this, args);
		if (KeyDown != null)
			KeyDown(this, args);
	}

	/// <summary>Enabled, visible, on an active object, and so are the controls above it.</summary>
	public bool IsPressable()
	{
		if (!isActiveAndEnabled)
			return false;
		for (Transform t = transform; t != null; t = t.parent)
		{
			dfControl c = t.GetComponent<dfControl>();
			if (c != null && (!c.isVisible || !c.isEnabled || !c.enabled))
				return false;
		}
		return true;
	}

	/// <summary>Sends a message to the enabled non-control components on this object, passing what each method's parameters take.</summary>
	protected void Signal(string message, params object[] args)
	{
		foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
		{
			if (mb is dfControl || !mb.enabled)
				continue;
			dfInvoker.Invoke(mb, message, args);
		}
	}
}
