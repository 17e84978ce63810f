// Stand-in for the Jypeli engine (see README.md): keyboard, mouse and touch listeners over MonoGame's
// input. This desktop has no touchscreen: the left mouse button stands in for the finger.
using System;
using System.Collections.Generic;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using XnaKeyboard = Microsoft.Xna.Framework.Input.Keyboard;
using XnaMouse = Microsoft.Xna.Framework.Input.Mouse;
using KeyboardState = Microsoft.Xna.Framework.Input.KeyboardState;
using MouseState = Microsoft.Xna.Framework.Input.MouseState;
using XnaButtonState = Microsoft.Xna.Framework.Input.ButtonState;

namespace Jypeli.WP7
{
    public class Touch
    {
        internal Touch(Vector positionOnWorld)
        {
            PositionOnWorld = positionOnWorld;
        }

        public Vector PositionOnWorld { get; }
    }
}

namespace Jypeli.Controls
{
    using Jypeli.WP7;

    /// <summary>
    /// Only these keys are defined here, whereas Jypeli's Key covers the whole keyboard, so code
    /// that listens to any other key does not build against this stub.
    /// </summary>
    public enum Key
    {
        Escape = Keys.Escape,
        Left = Keys.Left,
        Right = Keys.Right,
        Up = Keys.Up,
        Down = Keys.Down,
        Space = Keys.Space,
        A = Keys.A,
        D = Keys.D,
        W = Keys.W,
        Tab = Keys.Tab,
        LeftShift = Keys.LeftShift,
        RightShift = Keys.RightShift,
        RightControl = Keys.RightControl,
        F1 = Keys.F1,
        F2 = Keys.F2
    }

    /// <summary>Pressed: went down this frame; Released: went up this frame; Down: held, every frame.</summary>
    public enum ButtonState
    {
        Pressed,
        Released,
        Down
    }

    /// <summary>
    /// Only Left is defined, unlike Jypeli, which also offers the right and middle buttons.
    /// </summary>
    public enum MouseButton
    {
        Left
    }

    /// <summary>What a movement listener is handed.</summary>
    public struct AnalogState { }

    /// <summary>One listener of the game; ClearAll marks it dead so that it never fires again.</summary>
    internal class Listener
    {
        internal Key? Key;
        internal string HelpText;
        internal Func<bool> Fires;
        internal Action Handler;
        internal bool Dead;
    }

    public class Keyboard
    {
        private readonly Game game;
        private readonly HashSet<Key> disabled = new HashSet<Key>();
        private KeyboardState now, before;

        internal Keyboard(Game game)
        {
            this.game = game;
        }

        internal void Update()
        {
            before = now;
            now = XnaKeyboard.GetState();
        }

        internal bool Is(Keys key, ButtonState state)
        {
            switch (state)
            {
                case ButtonState.Pressed: return now.IsKeyDown(key) && before.IsKeyUp(key);
                case ButtonState.Released: return now.IsKeyUp(key) && before.IsKeyDown(key);
                default: return now.IsKeyDown(key);
            }
        }

        internal void Clear() => disabled.Clear();

        public void Listen(Key key, ButtonState state, Action handler, string helpText)
        {
            game.Listeners.Add(new Listener
            {
                Key = key,
                HelpText = helpText,
                Fires = () => !disabled.Contains(key) && Is((Keys)key, state),
                Handler = handler
            });
        }

        public void Listen<T>(Key key, ButtonState state, Action<T> handler, string helpText, T p)
        {
            Listen(key, state, () => handler(p), helpText);
        }

        public void Listen<T1, T2>(Key key, ButtonState state, Action<T1, T2> handler, string helpText, T1 p1, T2 p2)
        {
            Listen(key, state, () => handler(p1, p2), helpText);
        }

        public void Disable(Key key) => disabled.Add(key);

        public void Enable(Key key) => disabled.Remove(key);
    }

    public class Mouse
    {
        private readonly Game game;
        private MouseState now, before;

        internal Mouse(Game game)
        {
            this.game = game;
        }

        public bool IsCursorVisible
        {
            get { return game.IsMouseVisible; }
            set { game.IsMouseVisible = value; }
        }

        internal Vector PositionOnScreen => new Vector(now.X - Game.Screen.Width / 2, Game.Screen.Height / 2 - now.Y);

        internal Vector PositionOnWorld => game.Camera.ToWorld(PositionOnScreen);

        internal void Update()
        {
            before = now;
            now = XnaMouse.GetState();
        }

        internal bool Is(ButtonState state)
        {
            bool down = now.LeftButton == XnaButtonState.Pressed, wasDown = before.LeftButton == XnaButtonState.Pressed;
            switch (state)
            {
                case ButtonState.Pressed: return down && !wasDown;
                case ButtonState.Released: return !down && wasDown;
                default: return down;
            }
        }

        /// <summary>Widgets are in screen units, other objects in world units.</summary>
        public bool IsCursorOn(GameObject obj)
        {
            Vector p = obj is Widgets.Widget ? PositionOnScreen : PositionOnWorld;
            return p.X > obj.Left && p.X < obj.Right && p.Y > obj.Bottom && p.Y < obj.Top;
        }

        private void ListenOn(GameObject obj, ButtonState state, Action handler, string helpText)
        {
            game.Listeners.Add(new Listener { HelpText = helpText, Fires = () => Is(state) && IsCursorOn(obj), Handler = handler });
        }

        /// <summary>
        /// The button argument is ignored and Is reads the left button alone, whereas Jypeli
        /// listens to the button that is passed in.
        /// </summary>
        public void ListenOn<T>(GameObject obj, MouseButton button, ButtonState state, Action<T> handler, string helpText, T p)
        {
            ListenOn(obj, state, () => handler(p), helpText);
        }

        public void ListenOn<T1, T2>(GameObject obj, MouseButton button, ButtonState state, Action<T1, T2> handler, string helpText, T1 p1, T2 p2)
        {
            ListenOn(obj, state, () => handler(p1, p2), helpText);
        }

        /// <summary>The handler runs in each frame in which the cursor moved at least trigger pixels.</summary>
        public void ListenMovement(double trigger, Action<AnalogState> handler, string helpText)
        {
            // The handler always gets an empty AnalogState, so it cannot read how far the cursor
            // moved, unlike Jypeli, whose AnalogState carries the movement.
            game.Listeners.Add(new Listener
            {
                HelpText = helpText,
                Fires = () => Math.Abs(now.X - before.X) + Math.Abs(now.Y - before.Y) >= trigger,
                Handler = () => handler(new AnalogState())
            });
        }
    }

    public class TouchPanel
    {
        private readonly Game game;
        private readonly HashSet<ButtonState> disabled = new HashSet<ButtonState>();

        internal TouchPanel(Game game)
        {
            this.game = game;
        }

        internal void Clear() => disabled.Clear();

        public void Listen(ButtonState state, Action<Touch> handler, string helpText)
        {
            game.Listeners.Add(new Listener
            {
                HelpText = helpText,
                Fires = () => !disabled.Contains(state) && game.Mouse.Is(state),
                Handler = () => handler(new Touch(game.Mouse.PositionOnWorld))
            });
        }

        public void Listen<T>(ButtonState state, Action<Touch, T> handler, string helpText, T p)
        {
            Listen(state, touch => handler(touch, p), helpText);
        }

        public void Disable(ButtonState state) => disabled.Add(state);

        public void Enable(ButtonState state) => disabled.Remove(state);
    }
}
