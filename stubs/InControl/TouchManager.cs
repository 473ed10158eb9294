// Stand-in for InControl's touch controls (InControl): the touch device and its switch; the stick reads the host's axes (see InputManager.cs).
using UnityEngine;

namespace InControl
{
	public class TouchManager : MonoBehaviour
	{
		private static readonly InputDevice device = new InputDevice(true);
		private static bool controlsEnabled = true;

		static TouchManager()
		{
			Engine.Resetting += () => controlsEnabled = true;
		}

		/// <summary>The device fed by the on-screen touch controls.</summary>
		public static InputDevice Device { get { return device; } }

		/// <summary>Switches the touch controls on and off; while off, Device reports nothing.</summary>
		public static bool ControlsEnabled
		{
			get { return controlsEnabled; }
			set { controlsEnabled = value; }
		}

		public static int TouchCount { get { return Input.touchCount; } }
	}

	/// <summary>The on-screen stick; this game's copy also holds the ability button beside it.</summary>
	public class TouchStickControl : MonoBehaviour
	{
		public dfButton ability1;
	}
}
