// Stand-in for the Jypeli engine (see README.md): the particle effect and the explosion.
using System;
using System.Collections.Generic;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace Jypeli.Effects
{
    /// <summary>
    /// Particles of one image. Each takes its lifetime, speed (in a random direction), acceleration,
    /// scale (its width in world units), rotation and rotation speed between the Min and Max values,
    /// and fades out over its lifetime.
    /// </summary>
    public class ExplosionSystem : GameObject
    {
        private class Particle
        {
            internal Vector Position, Direction;
            internal double Speed, Acceleration, Scale, Rotation, RotationSpeed, Lifetime, Age;
        }

        private readonly int maxParticles;
        private readonly List<Particle> particles = new List<Particle>();

        public ExplosionSystem(Image particleImage, int maxParticles) : base(0, 0)
        {
            ParticleImage = particleImage;
            this.maxParticles = maxParticles;
        }

        public Image ParticleImage { get; set; }
        public double MinLifetime { get; set; } = 1;
        public double MaxLifetime { get; set; } = 1;
        public double MinVelocity { get; set; }
        public double MaxVelocity { get; set; }
        public double MinAcceleration { get; set; }
        public double MaxAcceleration { get; set; }
        public double MinScale { get; set; } = 100;
        public double MaxScale { get; set; } = 100;
        public double MinRotation { get; set; }
        public double MaxRotation { get; set; }
        public double MinRotationSpeed { get; set; }
        public double MaxRotationSpeed { get; set; }

        public void AddEffect(Vector position, int count)
        {
            for (int i = 0; i < count && particles.Count < maxParticles; i++)
            {
                particles.Add(new Particle
                {
                    Position = position,
                    Direction = Vector.FromLengthAndAngle(1, RandomGen.NextAngle()),
                    Speed = RandomGen.NextDouble(MinVelocity, MaxVelocity),
                    Acceleration = RandomGen.NextDouble(MinAcceleration, MaxAcceleration),
                    Scale = RandomGen.NextDouble(MinScale, MaxScale),
                    Rotation = RandomGen.NextDouble(MinRotation, MaxRotation),
                    RotationSpeed = RandomGen.NextDouble(MinRotationSpeed, MaxRotationSpeed),
                    Lifetime = RandomGen.NextDouble(MinLifetime, MaxLifetime)
                });
            }
        }

        public void AddEffect(double x, double y, int count) => AddEffect(new Vector(x, y), count);

        internal override void Advance(double dt)
        {
            base.Advance(dt);
            foreach (Particle p in particles)
            {
                p.Age += dt;
                p.Speed += p.Acceleration * dt;
                p.Position += p.Direction * (p.Speed * dt);
                p.Rotation += p.RotationSpeed * dt;
            }
            particles.RemoveAll(p => p.Age >= p.Lifetime);
        }

        internal override void Draw(Game game, bool onScreen)
        {
            foreach (Particle p in particles)
            {
                double height = p.Scale * ParticleImage.Height / ParticleImage.Width;
                game.DrawTexture(ParticleImage.Texture, p.Position, p.Scale, height, new Angle(p.Rotation),
                    XnaColor.White * (float)(1 - p.Age / p.Lifetime), onScreen);
            }
        }
    }
}

namespace Jypeli.Assets
{
    /// <summary>
    /// When added, pushes every body within Radius that does not ignore explosions away from its
    /// centre, harder the nearer it is, and shows as a fading disc for a moment.
    /// </summary>
    public class Explosion : GameObject
    {
        private const double shownFor = 0.3;
        private readonly double radius;

        public Explosion(double radius) : base(2 * radius, 2 * radius, Shape.Circle)
        {
            this.radius = radius;
            Color = new Color(255, 160, 40);
            MaximumLifetime = TimeSpan.FromSeconds(shownFor);
        }

        public double Force { get; set; } = 10;

        /// <summary>
        /// The push happens once, in the frame the explosion joins. Jypeli's explosion instead
        /// spreads as a shockwave over time.
        /// </summary>
        internal override void JoinedGame(Game game)
        {
            foreach (GameObject obj in game.Objects)
            {
                if (!(obj is PhysicsObject body) || body.IgnoresExplosions) continue;
                Vector away = body.Position - Position;
                double distance = away.Magnitude;
                if (distance > 0 && distance < radius) body.Hit(away / distance * (Force * (radius - distance)));
            }
        }

        internal override void Draw(Game game, bool onScreen)
        {
            game.DrawTexture(game.ShapeTexture(Shape.Circle), Position, Width, Height, default,
                Color.ToXna(0.6 * (1 - Age / shownFor)), onScreen);
        }
    }
}
