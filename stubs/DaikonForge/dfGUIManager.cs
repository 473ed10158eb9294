// Stand-in for Daikon Forge GUI (global namespace): the GUI root (focus, screen-to-GUI mapping, default font), fonts, text measuring and follow-object.
using System;
using UnityEngine;

public class dfGUIManager : MonoBehaviour
{
	private static dfControl activeControl;

	/// <summary>Set in the game's scene; the stand-in keeps it and lets the camera size alone.</summary>
	public bool controlCamSize;

	protected int fixedHeight = 600;
	protected float uiScale = 1f;
	protected dfFontBase defaultFont;

	/// <summary>The control that has the focus (set by dfControl.Focus), or null.</summary>
	public static dfControl ActiveControl
	{
		get { return activeControl; }
	}

	/// <summary>The font of labels that have none of their own.</summary>
	public dfFontBase DefaultFont
	{
		get { return defaultFont; }
		set { defaultFont = value; }
	}

	internal static void SetFocus(dfControl control)
	{
		dfRuntime.Hook();
		activeControl = control;
	}

	internal static void ResetState()
	{
		activeControl = null;
	}

	/// <summary>Nothing is drawn, so there is nothing to rebuild.</summary>
	public static void RefreshAll()
	{
	}

	/// <summary>World units per GUI pixel (2 / FixedHeight, times UIScale), as Daikon Forge places controls.</summary>
	public float PixelsToUnits()
	{
		return 2f / fixedHeight * uiScale;
	}

	/// <summary>A screen point (pixels, origin bottom-left) in GUI pixels (origin top-left, FixedHeight tall).</summary>
	public Vector2 ScreenToGui(Vector2 position)
	{
		float screenHeight = Screen.height > 0 ? Screen.height : fixedHeight;
		float ratio = fixedHeight / screenHeight / uiScale;
		return new Vector2(position.x * ratio, (screenHeight - position.y) * ratio);
	}
}

/// <summary>Keeps the control on this object over a world object: its screen point, mapped to GUI pixels, centred.</summary>
public class dfFollowObject : MonoBehaviour
{
	public Camera mainCamera;
	public GameObject attach;
	public Vector3 offset;

	private void LateUpdate()
	{
		if (attach == null)
			return;
		dfControl control = GetComponent<dfControl>();
		Camera cam = mainCamera != null ? mainCamera : Camera.main;
		if (control == null || cam == null)
			return;
		dfGUIManager manager = control.GetManager();
		if (manager == null)
			manager = FindObjectOfType<dfGUIManager>();
		if (manager == null)
			return;
		Vector2 gui = manager.ScreenToGui(cam.WorldToScreenPoint(attach.transform.position + offset));
		control.RelativePosition = new Vector3(gui.x - control.Width / 2f, gui.y - control.Height / 2f, control.RelativePosition.z);
	}
}

/// <summary>A font: its size in pixels is what the text measuring uses.</summary>
public class dfFontBase : MonoBehaviour
{
	protected int fontSize = 16;

	public int FontSize
	{
		get { return fontSize; }
		set { fontSize = Mathf.Max(1, value); }
	}
}

/// <summary>Measures text: about half an em per character on the longest line, one font size per line.</summary>
public class dfFontRendererBase : IDisposable
{
	internal dfFontRendererBase(dfFontBase font, float textScale)
	{
		Font = font;
		TextScale = textScale;
	}

	public dfFontBase Font { get; private set; }
	public float TextScale { get; set; }

	public Vector2 MeasureString(string text)
	{
		if (string.IsNullOrEmpty(text))
			return Vector2.zero;
		float em = (Font != null ? Font.FontSize : 16) * TextScale;
		string[] lines = text.Replace("\r", "").Split('\n');
		int longest = 0;
		foreach (string line in lines)
			longest = Math.Max(longest, line.Length);
		return new Vector2(longest * em * 0.5f, lines.Length * em);
	}

	public void Dispose()
	{
	}
}

public static class dfVectorExtensions
{
	public static Vector2 RoundToInt(this Vector2 vector)
	{
		return new Vector2(Mathf.RoundToInt(vector.x), Mathf.RoundToInt(vector.y));
	}
}
