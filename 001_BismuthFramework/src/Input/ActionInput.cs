using System.Linq;
using System.Xml.Serialization;
using Bismuth.Framework.Extensions;
using Microsoft.Xna.Framework.Input;

namespace Bismuth.Framework.Input
{
	/// <summary>
	/// Represents a single action's input that can be XML serialized.
	/// </summary>
	/// <remarks>
	/// Input values are ORed together.
	/// </remarks>
	public class ActionInput
	{
		public ActionInput()
		{ }

		/// <summary>
		/// Builds a keyboard-only binding; every other input array stays null, and null arrays are
		/// skipped when testing.
		/// </summary>
		public ActionInput(params Keys[] keyboard)
		{
			Keyboard = keyboard;
		}

		public Keys[] Keyboard { get; set; }
		public Buttons[] GamePad1 { get; set; }
		public Buttons[] GamePad2 { get; set; }
		public Buttons[] GamePad3 { get; set; }
		public Buttons[] GamePad4 { get; set; }
		public MouseButtons[] Mouse { get; set; }

		/// <summary>
		/// Returns true if the action is pressed.
		/// </summary>
		[XmlIgnore]
		public bool IsPressed
		{
			get
			{
				return IsAnyPressed(InputManager.GetState());
			}
		}

		/// <summary>
		/// Returns true if the action has just been pressed.
		/// </summary>
		[XmlIgnore]
		public bool IsPressedOnce
		{
			get
			{
				// True only on the first frame the action is down, as a rising edge between the
				// previous and current input states. Holding any bound input keeps it false after
				// that frame.
				return IsAnyPressed(InputManager.GetState()) && 
					!IsAnyPressed(InputManager.GetPreviousState());
			}
		}

		/// <summary>
		/// Returns true if the input is pressed.
		/// </summary>
		/// <param name="inputState"></param>
		/// <returns></returns>
		private bool IsAnyPressed(InputState inputState)
		{
			// Any single bound key, button or mouse button on any device triggers the action, and
			// the first match returns early.
			if (Keyboard != null)
			{
				if (Keyboard.Any(k => inputState.KeyboardState.IsKeyDown(k)))
					return true;
			}

			if (GamePad1 != null)
			{
				if (GamePad1.Any(b => inputState.GamePadState1.IsButtonDown(b)))
					return true;
			}

			if (GamePad2 != null)
			{
				if (GamePad2.Any(b => inputState.GamePadState2.IsButtonDown(b)))
					return true;
			}

			if (GamePad3 != null)
			{
				if (GamePad3.Any(b => inputState.GamePadState3.IsButtonDown(b)))
					return true;
			}

			if (GamePad4 != null)
			{
				if (GamePad4.Any(b => inputState.GamePadState4.IsButtonDown(b)))
					return true;
			}

			if (Mouse != null)
			{
				if (Mouse.Any(m => inputState.MouseState.IsButtonDown(m)))
					return true;
			}
			return false;
		}
	}
}
