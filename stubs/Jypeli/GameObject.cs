// Stand-in for the Jypeli engine (see README.md): objects of the world and physics bodies.
using System;
using System.Collections.Generic;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace Jypeli
{
    /// <summary>A thing in the game, centred on Position; drawn as its Image (or Animation's frame), else as its Shape in Color.</summary>
    public class GameObject
    {
        internal int Layer;
        internal bool InGame;
        internal double Age;

        public GameObject(double width, double height) : this(width, height, Shape.Rectangle) { }

        public GameObject(double width, double height, Shape shape)
        {
            Width = width;
            Height = height;
            Shape = shape;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Angle Angle { get; set; }
        public Color Color { get; set; } = Color.White;
        public Shape Shape { get; set; }
        public Image Image { get; set; }
        public Animation Animation { get; set; }
        public object Tag { get; set; } = "";
        public bool IsVisible { get; set; } = true;
        public bool IsUpdated { get; set; }
        public TimeSpan MaximumLifetime { get; set; } = TimeSpan.MaxValue;

        /// <summary>Set by Destroy, and kept after the object has left the game.</summary>
        public bool IsDestroyed { get; private set; }

        public Vector Position
        {
            get { return new Vector(X, Y); }
            set { X = value.X; Y = value.Y; }
        }

        public Vector Size
        {
            get { return new Vector(Width, Height); }
            set { Width = value.X; Height = value.Y; }
        }

        public double Left => X - Width / 2;
        public double Right => X + Width / 2;
        public double Top => Y + Height / 2;
        public double Bottom => Y - Height / 2;

        public virtual void Update(Time time) { }

        /// <summary>Out of the game at the end of this frame, for good.</summary>
        public void Destroy()
        {
            IsDestroyed = true;
            Game.Instance.Remove(this);
        }

        /// <summary>Each frame: the animation, effects, and the end of its lifetime.</summary>
        internal virtual void Advance(double dt)
        {
            Animation?.Advance(dt);
            Age += dt;
            if (Age > MaximumLifetime.TotalSeconds) Destroy();
        }

        internal virtual void JoinedGame(Game game) { }

        internal virtual void LeftGame(Game game) { }

        internal virtual void Draw(Game game, bool onScreen)
        {
            if (!IsVisible) return;
            Image image = Animation?.CurrentFrame ?? Image;
            if (image != null) game.DrawTexture(image.Texture, Position, Width, Height, Angle, XnaColor.White, onScreen);
            else game.DrawTexture(game.ShapeTexture(Shape), Position, Width, Height, Angle, Color.ToXna(), onScreen);
        }
    }

    /// <summary>
    /// A body that PhysicsGame moves and checks for contacts. Bodies pass through each other; the
    /// flags that would change a real collision response are kept as set.
    /// </summary>
    public class PhysicsObject : GameObject
    {
        internal bool IsStatic;
        internal Vector Velocity;
        internal readonly List<Action<PhysicsObject, PhysicsObject>> CollisionHandlers = new List<Action<PhysicsObject, PhysicsObject>>();
        internal readonly HashSet<PhysicsObject> Touching = new HashSet<PhysicsObject>();

        public PhysicsObject(double width, double height) : base(width, height) { }

        public static PhysicsObject CreateStaticObject(double width, double height)
        {
            return new PhysicsObject(width, height) { IsStatic = true };
        }

        public double Mass { get; set; } = 1.0;
        public double AngularVelocity { get; set; }
        public double LinearDamping { get; set; } = 1.0;
        public bool CanRotate { get; set; } = true;
        public bool IgnoresCollisionResponse { get; set; }
        public bool IgnoresExplosions { get; set; }
        public bool IgnoresGravity { get; set; }
        public bool IgnoresPhysicsLogics { get; set; }
        public double Restitution { get; set; }
        public double KineticFriction { get; set; }

        public void Hit(Vector impulse)
        {
            if (!IsStatic) Velocity += impulse / Mass;
        }

        /// <summary>A force over one frame.</summary>
        public void Push(Vector force)
        {
            Hit(force * Game.Instance.TargetElapsedTime.TotalSeconds);
        }

        public void Stop()
        {
            Velocity = new Vector(0, 0);
            AngularVelocity = 0;
        }

        internal override void LeftGame(Game game)
        {
            foreach (PhysicsObject other in Touching) other.Touching.Remove(this);
            Touching.Clear();
        }
    }
}
