/*
 * Declares keyboard callbacks, split into running, menu and state-independent presses, plus holds.
 */
using Microsoft.Xna.Framework.Input;

namespace PhysXTanks.Input
{
	interface KeyboardListener
	{
		void KeyPressed(Keys key);
		void KeyPressedRunning(Keys key);
		void KeyHoldedRunning(Keys key);
		void KeyPressedInMenu(Keys key);
	}
}
