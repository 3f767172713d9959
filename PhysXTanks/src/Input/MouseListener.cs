/*
 * Declares mouse callbacks: movement, which passes the full mouse state, and button presses.
 */
using Microsoft.Xna.Framework.Input;

namespace PhysXTanks.Input
{
    interface MouseListener
    {
        void MouseMoved(MouseState mouseState);
        void MouseLeftButtonPressed();
        void MouseRightButtonPressed();
    }
}
