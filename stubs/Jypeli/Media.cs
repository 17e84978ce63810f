// Stand-in for the Jypeli engine (see README.md): images, animations, sounds and fonts. Files are read
// from Content/ beside the program on first use, as the games load them before any graphics device exists.
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using XnaSoundEffect = Microsoft.Xna.Framework.Audio.SoundEffect;

namespace Jypeli
{
    public enum Shape
    {
        Rectangle,
        Circle,
        Triangle
    }

    public class Image
    {
        private readonly Func<Game, Texture2D> make;
        private Texture2D texture;

        public Image(Texture2D texture)
        {
            this.texture = texture;
        }

        private Image(Func<Game, Texture2D> make)
        {
            this.make = make;
        }

        /// <summary>Reads Content/name.png on first use; a backslash in the name is a folder separator.</summary>
        internal static Image FromFile(string name) => new Image(game => game.LoadTexture(name));

        public static Image FromColor(int width, int height, Color color)
        {
            return new Image(game =>
            {
                Texture2D t = new Texture2D(game.GraphicsDevice, width, height);
                t.SetData(Array.ConvertAll(new int[width * height], _ => color.ToXna()));
                return t;
            });
        }

        internal Texture2D Texture => texture ??= make(Game.Instance);

        public int Width => Texture.Width;
        public int Height => Texture.Height;
    }

    /// <summary>Frames shown one after another, FPS frames a second, while the animation plays.</summary>
    public class Animation
    {
        private readonly Image[] frames;
        private int frame;
        private double sinceFrame;
        private bool playing;

        public Animation(Image[] frames)
        {
            this.frames = frames;
        }

        public double FPS { get; set; } = 25;

        internal Image CurrentFrame => frames[frame];

        public void Start()
        {
            frame = 0;
            sinceFrame = 0;
            playing = true;
        }

        /// <summary>Stops and goes back to the first frame.</summary>
        public void Stop()
        {
            playing = false;
            frame = 0;
        }

        /// <summary>Plays on from the frame where it stands.</summary>
        public void Resume()
        {
            playing = true;
        }

        internal void Advance(double dt)
        {
            if (!playing || FPS <= 0) return;
            sinceFrame += dt;
            if (sinceFrame < 1.0 / FPS) return;
            sinceFrame -= 1.0 / FPS;
            frame = (frame + 1) % frames.Length;
        }
    }

    public class SoundEffect
    {
        private readonly string name;
        private XnaSoundEffect effect;

        internal SoundEffect(string name)
        {
            this.name = name;
        }

        public void Play()
        {
            effect ??= XnaSoundEffect.FromFile(Path.Combine(AppContext.BaseDirectory, "Content", name + ".wav"));
            effect.Play();
        }
    }

    public class Font
    {
        internal readonly int Size;

        private Font(int size)
        {
            Size = size;
        }

        internal static readonly Font Default = new Font(24);
        public static readonly Font DefaultSmall = new Font(17);
    }
}
