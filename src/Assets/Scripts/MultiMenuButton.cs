// Gamepad neighbours of the back/continue buttons that several menus share: one of these per menu says where left/right go from them, and the input adapter asks by menu state.
using System.Collections.Generic;
using UnityEngine;

public class MultiMenuButton : MonoBehaviour
{
	public ActiveMenu menu;
	// left from the back button: first choice, then the fallbacks tried when it can't take focus
	public dfControl backLeft, backLeftAlt, backLeftAlt2;
	public dfControl backRight, backRightAlt;
	public dfControl contLeft, contLeftAlt, contLeftAlt2;
	public dfControl contRight, contRightAlt;

	private static readonly List<MultiMenuButton> menus = new List<MultiMenuButton>();

	void Awake()
	{
		if (!menus.Contains(this))
			menus.Add(this);
	}

	void OnDestroy()
	{
		menus.Remove(this);
	}

	// first/second: the adapter's first and second fallback tries.
	public static dfControl PickMenuLeft(ActiveMenu state, bool isCont, bool first, bool second)
	{
		MultiMenuButton m = For(state);
		if (m == null)
			return Stay();
		dfControl pick = isCont ? Choose(m.contLeft, m.contLeftAlt, m.contLeftAlt2, first, second)
			: Choose(m.backLeft, m.backLeftAlt, m.backLeftAlt2, first, second);
		return pick != null ? pick : Stay();
	}

	public static dfControl PickMenuRight(ActiveMenu state, bool isCont, bool alt)
	{
		MultiMenuButton m = For(state);
		if (m == null)
			return Stay();
		dfControl pick = isCont ? Choose(m.contRight, m.contRightAlt, null, alt, false)
			: Choose(m.backRight, m.backRightAlt, null, alt, false);
		return pick != null ? pick : Stay();
	}

	static dfControl Choose(dfControl main, dfControl alt, dfControl alt2, bool first, bool second)
	{
		if (second && alt2 != null)
			return alt2;
		if ((first || second) && alt != null)
			return alt;
		return main;
	}

	static MultiMenuButton For(ActiveMenu state)
	{
		menus.RemoveAll(m => m == null);
		foreach (MultiMenuButton m in menus)
		{
			if (m.menu == state)
				return m;
		}
		DLog.Log("No shared-button neighbours for menu " + state);
		return null;
	}

	// Nowhere to go: the focused control keeps the focus.
	static dfControl Stay()
	{
		return dfGUIManager.ActiveControl;
	}
}
