using System;
using System.Collections.Generic;

using System.Runtime.CompilerServices;

using Microsoft.Xna.Framework.Input;
using TurboEngine.Engine.Objects.Events;

namespace TurboEngine.Engine.Keyboard
{
    /// <summary>
    /// Monitors a set of keys on the keyboard.
    /// </summary>
    public class TKeyboard
    {
        internal TEngine pEngine;
        /// <summary>
        /// The collection is bound to this keyboard, so keys added to it forward their changes to
        /// KeyChanged.
        /// </summary>
        public TKeyboard(TEngine engine) { pEngine = engine; pMonitorKeys = new TKeybKeysCollection(this); }

        internal TKeybKeysCollection pMonitorKeys;

        /// <summary>
        /// Hook called after each insert into or removal from pMonitorKeys.
        /// </summary>
        internal void MonitorKeysChanged()
        {
            
        }

        /// <summary>
        /// Updates all the keys associated with the control.
        /// </summary>
        public void Update()
        {
            // One snapshot is taken per call, so every key is compared against the same moment.
            KeyboardState keyb = Microsoft.Xna.Framework.Input.Keyboard.GetState();
        
            foreach ( TKeybKey key in pMonitorKeys )
            {
                key.Update(keyb);
            }
        }
        /// <summary>
        /// States whether all the keys are unpressed.
        /// </summary>
        public bool AllUnpressed()
        {
            // Returns true when no keys are monitored.
            foreach (TKeybKey key in pMonitorKeys)
            {
                if (key.pPressed) return false;
            }
            return true;
        }
        #region Event
        private TKeybKeyEventHandler KeyChanged_Handler;
        public event TKeybKeyEventHandler KeyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { KeyChanged_Handler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                KeyChanged_Handler -= value;
            }
        }

        
        /// <summary>
        /// Also called by each monitored key after its own Change handlers have run.
        /// </summary>
        public void RaiseKeyChanged(TKeybKey key)
        {
            if (KeyChanged_Handler != null)
            {
                KeyChanged_Handler(this, new TKeybKeyEventArgs(key));
            }
        }
        #endregion
    }

    /// <summary>
    /// Object class for keys on a keyboard, that can be monitored.
    /// </summary>
    public class TKeybKey
    {
        /// <summary>
        /// Set by TKeybKeysCollection on insert and cleared on remove; null while the key is not in
        /// a collection.
        /// </summary>
        internal TKeyboard pKeyb;

        /// <summary>
        /// Creates a new TKeybKey instance.
        /// </summary>
        /// <param name="key">Key enum to monitor</param>
        public TKeybKey(Keys key) { pKey = key; }

        internal Keys pKey;
        internal bool pPressed = false;

        #region Event
        private EventHandler Change_Handler;
        public event EventHandler Change
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { Change_Handler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { Change_Handler -= value; }
        }

        /// <summary>
        /// The key's own Change handlers run first, then the owning keyboard's KeyChanged, but only
        /// if the key is in a collection.
        /// </summary>
        public void RaiseChange()
        {
            if (Change_Handler != null)
                Change_Handler(this, EventArgs.Empty);
            if (pKeyb != null)
            { 
                pKeyb.RaiseKeyChanged(this);
            }
        }
        #endregion

        public Keys Key
        {
            get
            {
                return pKey;
            }
            set
            {
                pKey = value;
            }
        }

        public bool Pressed
        {
            get
            {
                return pPressed;
            }
            set
            {
                // Raises Change only on a real transition, so assigning the current value is
                // silent.
                if (pPressed != value)
                {
                    pPressed = value;
                    RaiseChange();
                }
            }
        }

        public void Update(KeyboardState keybState)
        {
            // Events fire only on transitions; a key held down raises one change, not one per
            // poll.
            bool press = keybState.IsKeyDown(pKey);
            if (press != pPressed)
            {
                pPressed = press;
                RaiseChange();
            }
        }
    }

    /// <summary>
    /// A collection of TKeybKeys
    /// </summary>
    public class TKeybKeysCollection : System.Collections.CollectionBase
    {
        internal TKeyboard pKeyb;
        public TKeybKeysCollection(TKeyboard keyb)
        {
            pKeyb = keyb;
            
        }

        /// <summary>
        /// Searches a TKeybKey that corresponds to a key, if one is found the first one is returned.
        /// Returns null if no object with key is found.
        /// </summary>
        public TKeybKey this[Keys key]
        {
            get
            {
                return FindByKey(key);
            }
        }
        /// <summary>
        /// Returns the TKeybKey stored at a certain index.
        /// </summary>
        public TKeybKey this[int index]
        {
            get
            {
                return (TKeybKey)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// Adds a TKeybKey instance to the collection.
        /// </summary>
        public int Add(TKeybKey value)
        {
            return List.Add(value);
        }
        /// <summary>
        /// Returns the index of the first instance of given TKeybKey instance in the collection. If no such instance
        /// is found, -1 is returned.
        /// </summary>
        public int IndexOf(TKeybKey value)
        {
            return (List.IndexOf(value));
        }
        /// <summary>
        /// Inserts a TKeybKey instance at index position in the collection.
        /// </summary>
        public void Insert(int index, TKeybKey value)
        {
            List.Insert(index, value);
        }
        /// <summary>
        /// Removes a TKeybKey instance from the collection.
        /// </summary>
        public void Remove(TKeybKey value)
        {
            List.Remove(value);
        }
        /// <summary>
        /// Returns true if TKeybKey is present in the collection. Return false if this is not the case. 
        /// </summary>
        public bool Contains(TKeybKey value)
        {
            return (List.Contains(value));
        }

        /// <summary>
        /// Linear search that returns the first match; duplicates are allowed, but later ones are
        /// never returned here.
        /// </summary>
        public TKeybKey FindByKey(Keys key)
        {
            foreach (TKeybKey child in this)
            {
                if (child.pKey == key) return child;
            }
            return null;
        }

        /// <summary>
        /// Binds the key to the owning keyboard before it enters the list.
        /// </summary>
        protected override void OnInsert(int index, object value)
        {
            TKeybKey newValue = (TKeybKey)value;
            newValue.pKeyb = pKeyb;
            base.OnInsert(index, value);
        }

        /// <summary>
        /// Unbinds a removed key so it stops raising KeyChanged on this keyboard.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            TKeybKey newValue = (TKeybKey)value;
            newValue.pKeyb = null;
            base.OnRemove(index, value);
        }

        /// <summary>
        /// A key stored through the index setter is bound in place of the one it replaces.
        /// </summary>
        protected override void OnSet(int index, object oldValue, object newValue)
        {
            ((TKeybKey)oldValue).pKeyb = null;
            ((TKeybKey)newValue).pKeyb = pKeyb;
            base.OnSet(index, oldValue, newValue);
        }

        /// <summary>
        /// Clear unbinds every key, as a removal does.
        /// </summary>
        protected override void OnClear()
        {
            foreach (TKeybKey key in this)
                key.pKeyb = null;
            base.OnClear();
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            pKeyb.MonitorKeysChanged();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            pKeyb.MonitorKeysChanged();
        }

    }
    /// <summary>
    /// Carries the key whose state changed; read its Pressed value for the new state.
    /// </summary>
    public class TKeybKeyEventArgs
    {
        private TKeybKey pKey;
        public TKeybKeyEventArgs(TKeybKey key) 
        {
            pKey = key;
        }

        public TKeybKey Key
        {
            get
            {
                return pKey;
            }
        }
    }
}
