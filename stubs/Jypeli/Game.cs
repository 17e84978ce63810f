// Stand-in for the Jypeli engine (see README.md): the game, a 1024 x 768 MonoGame window whose world has
// its origin in the middle and y up. Each frame runs the listeners, timers, objects and effects, then
// (PhysicsGame) physics; objects added or removed during a frame join or leave at its end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FontStashSharp;
using Jypeli.Controls;
using Jypeli.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace Jypeli
{
    public class Game : Microsoft.Xna.Framework.Game
    {
        private const string fontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        internal static Game Instance;

        internal readonly List<Listener> Listeners = new List<Listener>();
        internal readonly List<Timer> Timers = new List<Timer>();
        internal readonly List<GameObject> Objects = new List<GameObject>();
        private readonly List<GameObject> joining = new List<GameObject>();
        private readonly List<GameObject> leaving = new List<GameObject>();
        private readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        private readonly Dictionary<Shape, Texture2D> shapes = new Dictionary<Shape, Texture2D>();
        private SpriteBatch batch;
        private FontSystem fonts;

        public Game()
        {
            Instance = this;
            new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = (int)Screen.Width,
                PreferredBackBufferHeight = (int)Screen.Height
            };
            Content = new RawContent(Services);
            Camera = new Camera(Level);
            Keyboard = new Keyboard(this);
            Mouse = new Mouse(this);
            TouchPanel = new TouchPanel(this);
        }

        public static ScreenView Screen { get; } = new ScreenView();
        public Level Level { get; } = new Level();
        public Camera Camera { get; }
        public Keyboard Keyboard { get; }
        public Mouse Mouse { get; }
        public TouchPanel TouchPanel { get; }
        public MessageDisplay MessageDisplay { get; } = new MessageDisplay();

        public static Image LoadImage(string name) => Image.FromFile(name);

        public static Image[] LoadImages(params string[] names) => Array.ConvertAll(names, LoadImage);

        public static SoundEffect LoadSoundEffect(string name) => new SoundEffect(name);

        /// <summary>Runs once the window, the device and the content are ready.</summary>
        public virtual void Begin() { }

        /// <summary>Layer -1 is drawn below the default 0, 1 above it.</summary>
        public void Add(GameObject obj, int layer = 0)
        {
            obj.Layer = layer;
            leaving.Remove(obj);
            if (!obj.InGame && !joining.Contains(obj)) joining.Add(obj);
        }

        /// <summary>Out of the game; the object keeps its collision handlers and can be added again.</summary>
        public void Remove(GameObject obj)
        {
            joining.Remove(obj);
            if (obj.InGame && !leaving.Contains(obj)) leaving.Add(obj);
        }

        /// <summary>Removes every object, widget, effect, message and star, stops every timer and drops every listener.</summary>
        public void ClearAll()
        {
            foreach (GameObject obj in Objects)
            {
                obj.InGame = false;
                obj.LeftGame(this);
            }
            Objects.Clear();
            joining.Clear();
            leaving.Clear();
            foreach (Listener listener in Listeners) listener.Dead = true;
            Listeners.Clear();
            Timers.Clear();
            Keyboard.Clear();
            TouchPanel.Clear();
            MessageDisplay.Clear();
            Level.Background.Stars.Clear();
        }

        /// <summary>Shows each keyboard listener's key and help text.</summary>
        public void ShowControlHelp()
        {
            Add(new MessageWindow(string.Join("\n", Listeners
                .Where(l => l.Key != null && !string.IsNullOrEmpty(l.HelpText))
                .Select(l => l.Key + ": " + l.HelpText))));
        }

        internal virtual void UpdatePhysics(double dt) { }

        /// <summary>
        /// MonoGame shuts sound down with its game but keeps its flag that sound is ready; clearing
        /// the flag lets the next game in this process start sound again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            FieldInfo state = typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            state?.SetValue(null, Enum.ToObject(state.FieldType, 0));
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            fonts = new FontSystem();
            fonts.AddFont(File.ReadAllBytes(fontFile));
            Begin();
        }

        protected override void Update(GameTime gameTime)
        {
            double dt = gameTime.ElapsedGameTime.TotalSeconds;
            Settle();

            Keyboard.Update();
            Mouse.Update();
            foreach (Listener listener in Listeners.ToArray())
                if (!listener.Dead && listener.Fires()) listener.Handler();
            MessageWindow window = Objects.OfType<MessageWindow>().LastOrDefault(w => w.InGame);
            if (window != null && (Keyboard.Is(Keys.Enter, ButtonState.Pressed) || Mouse.Is(ButtonState.Pressed)))
                window.Close(this);

            foreach (Timer timer in Timers.ToArray())
                if (Timers.Contains(timer)) timer.Advance(dt);

            Time time = new Time(dt);
            foreach (GameObject obj in Objects.ToArray())
            {
                if (!obj.InGame) continue;
                if (obj.IsUpdated) obj.Update(time);
                obj.Advance(dt);
            }
            MessageDisplay.Advance(dt);

            UpdatePhysics(dt);
            Settle();
            base.Update(gameTime);
        }

        /// <summary>Objects added or removed since the last call join or leave the game.</summary>
        private void Settle()
        {
            GameObject[] left = leaving.ToArray(), joined = joining.Where(o => !o.IsDestroyed).ToArray();
            leaving.Clear();
            joining.Clear();
            foreach (GameObject obj in left)
            {
                Objects.Remove(obj);
                obj.InGame = false;
                obj.LeftGame(this);
            }
            foreach (GameObject obj in joined)
            {
                Objects.Add(obj);
                obj.InGame = true;
                obj.JoinedGame(this);
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Level.BackgroundColor.ToXna());
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp);
            foreach (Vector star in Level.Background.Stars)
                DrawTexture(ShapeTexture(Shape.Rectangle), star, 2 / Camera.Zoom, 2 / Camera.Zoom, default, XnaColor.White, false);
            foreach (GameObject obj in Objects.Where(o => !(o is Widget)).OrderBy(o => o.Layer)) obj.Draw(this, false);
            foreach (GameObject obj in Objects.OfType<Widget>()) obj.Draw(this, true);
            MessageDisplay.Draw(this);
            batch.End();
            base.Draw(gameTime);
        }

        internal Texture2D LoadTexture(string name)
        {
            name = name.Replace('\\', '/');
            if (!textures.TryGetValue(name, out Texture2D texture))
            {
                texture = Texture2D.FromFile(GraphicsDevice, Path.Combine(AppContext.BaseDirectory, "Content", name + ".png"));
                textures[name] = texture;
            }
            return texture;
        }

        /// <summary>A white rectangle, disc or triangle (pointing up) to be drawn in a colour.</summary>
        internal Texture2D ShapeTexture(Shape shape)
        {
            if (shapes.TryGetValue(shape, out Texture2D texture)) return texture;
            const int n = 64;
            XnaColor[] pixels = new XnaColor[n * n];
            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
                {
                    double dx = x + 0.5 - n / 2.0, dy = y + 0.5 - n / 2.0;
                    bool inside = shape == Shape.Rectangle || (shape == Shape.Circle ? dx * dx + dy * dy <= n * n / 4.0
                        : Math.Abs(dx) <= (y + 0.5) / 2);
                    pixels[y * n + x] = inside ? XnaColor.White : XnaColor.Transparent;
                }
            texture = new Texture2D(GraphicsDevice, n, n);
            texture.SetData(pixels);
            return shapes[shape] = texture;
        }

        private Vector2 ToPixels(Vector p, bool onScreen)
        {
            if (!onScreen) p = Camera.ToScreen(p);
            return new Vector2((float)(Screen.Width / 2 + p.X), (float)(Screen.Height / 2 - p.Y));
        }

        internal void DrawTexture(Texture2D texture, Vector center, double width, double height, Angle angle, XnaColor color, bool onScreen)
        {
            double k = onScreen ? 1 : Camera.Zoom;
            batch.Draw(texture, ToPixels(center, onScreen), null, color, (float)-angle.Radians,
                new Vector2(texture.Width / 2f, texture.Height / 2f),
                new Vector2((float)(width * k / texture.Width), (float)(height * k / texture.Height)), SpriteEffects.None, 0);
        }

        internal Vector MeasureText(string text, Font font)
        {
            Vector2 size = fonts.GetFont(font.Size).MeasureString(text);
            return new Vector(size.X, size.Y);
        }

        /// <summary>Draws text in screen units from its left edge, centred on y.</summary>
        internal void DrawText(string text, Font font, Vector leftMiddle, XnaColor color)
        {
            SpriteFontBase f = fonts.GetFont(font.Size);
            batch.DrawString(f, text, ToPixels(leftMiddle, true) - new Vector2(0, f.MeasureString(text).Y / 2), color);
        }

        /// <summary>Reads Content/name.png for Content.Load&lt;Texture2D&gt;(name).</summary>
        private class RawContent : ContentManager
        {
            public RawContent(IServiceProvider services) : base(services, "Content") { }

            public override T Load<T>(string assetName)
            {
                if (typeof(T) == typeof(Texture2D)) return (T)(object)Instance.LoadTexture(assetName);
                return base.Load<T>(assetName);
            }
        }
    }

    /// <summary>The window in screen units, origin in the middle, y up.</summary>
    public class ScreenView
    {
        /// <summary>
        /// The screen size is fixed here at 1024 by 768 and cannot be set, whereas in Jypeli it
        /// follows the window, which the game can resize.
        /// </summary>
        public double Width => 1024;
        public double Height => 768;
        public double Left => -Width / 2;
        public double Right => Width / 2;
        public double Top => Height / 2;
        public double Bottom => -Height / 2;
    }

    public class Level
    {
        public double Width { get; set; } = Game.Screen.Width;
        public double Height { get; set; } = Game.Screen.Height;
        public double Left => -Width / 2;
        public double Right => Width / 2;
        public Color BackgroundColor { get; set; } = Color.Black;
        public Background Background { get; }

        public Level()
        {
            Background = new Background(this);
        }
    }

    public class Background
    {
        private readonly Level level;
        internal readonly List<Vector> Stars = new List<Vector>();

        internal Background(Level level)
        {
            this.level = level;
        }

        /// <summary>Random white dots over the level, behind everything.</summary>
        public void CreateStars(int count)
        {
            for (int i = 0; i < count; i++)
                Stars.Add(new Vector(RandomGen.NextDouble(level.Left, level.Right), RandomGen.NextDouble(-level.Height / 2, level.Height / 2)));
        }
    }

    public class Camera
    {
        private readonly Level level;
        internal double Zoom = 1.0;

        internal Camera(Level level)
        {
            this.level = level;
        }

        /// <summary>World origin in the middle of the window, scaled so that the whole level shows.</summary>
        public void ZoomToLevel()
        {
            Zoom = Math.Min(Game.Screen.Width / level.Width, Game.Screen.Height / level.Height);
        }

        /// <summary>
        /// This camera has no position: world and screen share an origin and differ only by Zoom,
        /// unlike Jypeli, whose camera can be moved and can follow objects.
        /// </summary>
        internal Vector ToScreen(Vector world) => world * Zoom;

        internal Vector ToWorld(Vector screen) => screen / Zoom;
    }
}
