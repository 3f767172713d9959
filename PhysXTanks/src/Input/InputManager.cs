/*
 * Polls the keyboard and mouse once per Update and turns the change since the previous poll into
 * events for registered listeners. A key down now and up before is a new press, and down in both
 * is a hold. Which callbacks fire depends on the shared game state: running gets presses, holds
 * and button clicks, the menu gets only new presses, while mouse movement and the generic
 * KeyPressed are sent in every state. The current states are saved as previous at the end, so
 * Update must run exactly once per frame for presses to be seen once.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace PhysXTanks.Input
{
    class InputManager
    {
        ///////////////
        //VARIABLES

        private static readonly InputManager instance = new InputManager();

        /// <summary>
        /// HashSets ignore duplicate registrations and have no defined iteration order, so
        /// listeners must not rely on being called in turn; adding or removing a listener from
        /// inside a callback changes the set during enumeration and throws.
        /// </summary>
        private HashSet<KeyboardListener> keyboardListeners;
        private KeyboardState previousKeyboardState;

        private HashSet<MouseListener> mouseListeners;
        private MouseState previousMouseState;

        //////////////////
        //CONSTRUCTORS

        private InputManager()
        {
            this.keyboardListeners = new HashSet<KeyboardListener>();
            this.mouseListeners    = new HashSet<MouseListener>();

            // Default states have every key and button released, so anything held at the first
            // Update is reported as a new press.
            this.previousKeyboardState = new KeyboardState();
            this.previousMouseState    = new MouseState();
        }

        /////////////
        //PROPERTIES

        public static InputManager Instace
        {
            get { return InputManager.instance; }
        }

        /////////////
        //METHODS

        // Listener Management ( Keyboard )
        public void AddKeyboardListener(KeyboardListener listener)
        {
            this.keyboardListeners.Add(listener);
        }

        public bool RemoveKeyboardListener(KeyboardListener listener)
        {
            return this.keyboardListeners.Remove(listener);
        }

        /// <summary>
        /// Replacing the stored state means any key down in the given state is treated as held, not
        /// newly pressed, on the next Update.
        /// </summary>
        public void UpdatePreviousKeyBoardState(KeyboardState state)
        {
            this.previousKeyboardState = state;
        }

        // Listener Management ( Mouse )
        public void AddMouseListener(MouseListener listener)
        {
            this.mouseListeners.Add(listener);
        }

        public bool RemoveMouseListener (MouseListener listener)
        {
            return this.mouseListeners.Remove(listener);
        }

        public void Update()
        {
            KeyboardState    currentKeyboardState = Keyboard.GetState();
            Keys[]           pressedKeys          = currentKeyboardState.GetPressedKeys();

            MouseState       currentMouseState    = Mouse.GetState();

            GameState gameState = CurrentState.Instance.GameState;

            switch (gameState)
            {
                case GameState.Running:
                    foreach (Keys key in pressedKeys)
                    {
                        // The else branch only tests the opposite of this condition, so every
                        // pressed key is sent as exactly one of a press or a hold.
                        if (this.previousKeyboardState.IsKeyUp(key))
                        {
                            this.NotifyKeyPressedRunning(key);
                        }
                        else if (this.previousKeyboardState.IsKeyDown(key))
                        {
                            this.NotifyKeyHoldedRunning(key);
                        }
                    }

                    // Only the release-to-press edge fires, so holding a button gives a single
                    // click event.
                    if (this.previousMouseState.LeftButton == ButtonState.Released && currentMouseState.LeftButton == ButtonState.Pressed)
                    {
                        this.NotifyMouseLeftButtonPressed();
                    }

                    if(this.previousMouseState.RightButton == ButtonState.Released && currentMouseState.RightButton == ButtonState.Pressed)
                    {
                        this.NotifyMouseRightButtonPressed();
                    }

                    break;
                case GameState.InMenu:
                    foreach (Keys key in pressedKeys)
                    {
                        if (this.previousKeyboardState.IsKeyUp(key)) {
                            this.NotifyKeyPressedInMenu(key);
                        }
                    }
                    break;
            }

            // Movement is compared against the previous poll, so a listener that moves the cursor
            // (as the camera does when recentring) causes another move event on the next poll.
            if (currentMouseState.X != this.previousMouseState.X || currentMouseState.Y != this.previousMouseState.Y)
            {
                this.NotifyMouseMoved(currentMouseState);
            }

            // Runs after the state-specific events, so listeners get KeyPressedRunning or
            // KeyPressedInMenu before KeyPressed for the same key.
            foreach (Keys key in pressedKeys)
            {
                if (this.previousKeyboardState.IsKeyUp(key))
                {
                    NotifyKeyPressed(key);                    
                }
            }

            this.previousKeyboardState = currentKeyboardState;
            this.previousMouseState    = currentMouseState;
        }

        // There may be different operations for listeners (KeyboardListener) depending on the current state of the game
        // For example taking input in the Game and taking input in the menu
        // We have to keep track of the current state of the game to properly update the listeners

        // Used for key presses in any game state
        private void NotifyKeyPressed(Keys key)
        {
            foreach (KeyboardListener listener in this.keyboardListeners)
            {
                listener.KeyPressed(key);
            }
        }

        // Used for key inputs for when the game is running
        private void NotifyKeyPressedRunning(Keys key)
        {
            foreach (KeyboardListener listener in this.keyboardListeners)
            {
                listener.KeyPressedRunning(key);
            }
        }

        // Used for holding down keys
        private void NotifyKeyHoldedRunning(Keys key)
        {
            foreach (KeyboardListener listener in this.keyboardListeners)
            {
                listener.KeyHoldedRunning(key);
            }
        }

        // Used for key inputs for when the player is in the menu to navigate
        private void NotifyKeyPressedInMenu(Keys key)
        {
            foreach (KeyboardListener listener in this.keyboardListeners)
            {
                listener.KeyPressedInMenu(key);
            }
        }

        // Used for the left mouse button
        private void NotifyMouseLeftButtonPressed()
        {
            foreach (MouseListener listener in this.mouseListeners)
            {
                listener.MouseLeftButtonPressed();
            }
        }

        // Used for the right mouse button
        private void NotifyMouseRightButtonPressed()
        {
            foreach (MouseListener listener in this.mouseListeners)
            {
                listener.MouseRightButtonPressed();
            }

        }

        // Used for mouse movement
        private void NotifyMouseMoved(MouseState mouseState)
        {
            foreach (MouseListener listener in this.mouseListeners)
            {
                listener.MouseMoved(mouseState);
            }
        }
    }
}
