// Stand-in for InControl (InControl): devices whose controls read the input state that the host sets through UnityEngine.Input.
//
// Mapping (an Xbox-style pad as Unity names its buttons; all read live, so a control is pressed while its key/axis is held):
//   Direction.X / .Y   Input.GetAxis("Horizontal") / Input.GetAxis("Vertical")
//   Action1            KeyCode.JoystickButton0 ("joystick button 0", A)
//   Action2            KeyCode.JoystickButton1 (B)
//   Action3            KeyCode.JoystickButton2 (X)
//   RightBumper        KeyCode.JoystickButton5
//   Command            KeyCode.JoystickButton6 (Back) or KeyCode.JoystickButton7 (Start). Not Escape: the game reads Escape itself
//                      as Android's back button (InControlInputAdapter.Update), and both paths pause, so one press would toggle twice.
//   LeftTrigger        Input.GetAxis("LeftTrigger") >= 0.5
//   RightTrigger       Input.GetAxis("RightTrigger") >= 0.5
// Two devices: the pad (the above) and TouchManager.Device, the on-screen touch stick, whose Direction reads the same two axes while
// TouchManager.ControlsEnabled is true and which has no buttons (the game's touch buttons are Daikon Forge controls).
// ActiveDevice, as in InControl, is the device used last: the pad when any of its controls is in use, else the touch device when the
// screen is touched (Input.touchCount > 0) and touch controls are enabled; otherwise it stays what it was (the pad at the start).
using System;
using UnityEngine;

namespace InControl
{
	public enum InputControlType
	{
		Action1,
		Action2,
		Action3,
		RightBumper,
		LeftTrigger,
		RightTrigger,
		Command
	}

	public static class InputManager
	{
		internal static readonly InputDevice Pad = new InputDevice(false);
		private static InputDevice active;

		static InputManager()
		{
			Engine.Resetting += () => active = null;
		}

		public static InputDevice ActiveDevice
		{
			get
			{
				if (Pad.InUse())
					active = Pad;
				else if (TouchManager.ControlsEnabled && Input.touchCount > 0)
					active = TouchManager.Device;
				return active ?? Pad;
			}
		}
	}

	public class InputDevice
	{
		private readonly bool touch;
		private readonly TwoAxisInputControl direction;
		private readonly InputControl[] controls = new InputControl[Enum.GetValues(typeof(InputControlType)).Length];

		internal InputDevice(bool touch)
		{
			this.touch = touch;
			direction = new TwoAxisInputControl(this);
		}

		/// <summary>The stick: Input axes "Horizontal" and "Vertical".</summary>
		public TwoAxisInputControl Direction { get { return direction; } }

		public InputControl GetControl(InputControlType controlType)
		{
			int i = (int)controlType;
			if (controls[i] == null)
				controls[i] = new InputControl(this, controlType);
			return controls[i];
		}

		private bool Live { get { return !touch || TouchManager.ControlsEnabled; } }

		internal float Axis(string name)
		{
			return Live ? Input.GetAxis(name) : 0f;
		}

		internal bool Pressed(InputControlType type)
		{
			if (touch)
				return false;
			switch (type)
			{
				case InputControlType.Action1: return Input.GetKey(KeyCode.JoystickButton0);
				case InputControlType.Action2: return Input.GetKey(KeyCode.JoystickButton1);
				case InputControlType.Action3: return Input.GetKey(KeyCode.JoystickButton2);
				case InputControlType.RightBumper: return Input.GetKey(KeyCode.JoystickButton5);
				case InputControlType.Command: return Input.GetKey(KeyCode.JoystickButton6) || Input.GetKey(KeyCode.JoystickButton7);
				case InputControlType.LeftTrigger: return Input.GetAxis("LeftTrigger") >= 0.5f;
				case InputControlType.RightTrigger: return Input.GetAxis("RightTrigger") >= 0.5f;
				default: return false;
			}
		}

		internal bool InUse()
		{
			if (direction.X != 0f || direction.Y != 0f)
				return true;
			for (int i = 0; i < controls.Length; i++)
				if (Pressed((InputControlType)i))
					return true;
			return false;
		}
	}

	/// <summary>One button or trigger of a device; true (as a bool) while pressed.</summary>
	public class InputControl
	{
		private readonly InputDevice device;
		private readonly InputControlType type;

		internal InputControl(InputDevice device, InputControlType type)
		{
			this.device = device;
			this.type = type;
		}

		public bool IsPressed { get { return device.Pressed(type); } }

		public static implicit operator bool(InputControl control)
		{
			return control != null && control.IsPressed;
		}
	}

	/// <summary>A stick: X and Y in -1..1.</summary>
	public class TwoAxisInputControl
	{
		private readonly InputDevice device;

		internal TwoAxisInputControl(InputDevice device)
		{
			this.device = device;
		}

		public float X { get { return device.Axis("Horizontal"); } }

		public float Y { get { return device.Axis("Vertical"); } }
	}
}
