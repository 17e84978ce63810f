// Stand-in for the Jypeli engine (see README.md): a game whose bodies move and report contacts. Bodies
// pass through each other; there is no bouncing, friction or gravity.
using System;
using System.Linq;

namespace Jypeli
{
    public class PhysicsGame : Game
    {
        /// <summary>The handler runs once when obj starts to touch another body, again only after they parted.</summary>
        public void AddCollisionHandler(PhysicsObject obj, Action<PhysicsObject, PhysicsObject> handler)
        {
            obj.CollisionHandlers.Add(handler);
        }

        internal override void UpdatePhysics(double dt)
        {
            PhysicsObject[] bodies = Objects.OfType<PhysicsObject>().Where(b => b.InGame && !b.IsDestroyed).ToArray();
            foreach (PhysicsObject body in bodies)
            {
                if (body.IsStatic) continue;
                body.Position += body.Velocity * dt;
                body.Angle += new Angle(body.AngularVelocity * dt);
                body.Velocity *= body.LinearDamping;
            }

            for (int i = 0; i < bodies.Length; i++)
                for (int j = i + 1; j < bodies.Length; j++)
                {
                    PhysicsObject a = bodies[i], b = bodies[j];
                    if ((a.IsStatic && b.IsStatic) || (a.CollisionHandlers.Count == 0 && b.CollisionHandlers.Count == 0)) continue;
                    if (!Touch(a, b))
                    {
                        if (a.Touching.Remove(b)) b.Touching.Remove(a);
                    }
                    else if (a.Touching.Add(b))
                    {
                        b.Touching.Add(a);
                        Collide(a, b);
                        Collide(b, a);
                    }
                }
        }

        private static void Collide(PhysicsObject self, PhysicsObject other)
        {
            foreach (var handler in self.CollisionHandlers.ToArray())
                if (self.InGame && other.InGame && !self.IsDestroyed && !other.IsDestroyed) handler(self, other);
        }

        /// <summary>Circles touch by their radius, everything else by its rectangle.</summary>
        private static bool Touch(PhysicsObject a, PhysicsObject b)
        {
            if (b.Shape == Shape.Circle && a.Shape != Shape.Circle) (a, b) = (b, a);
            if (a.Shape != Shape.Circle)
                return Math.Abs(a.X - b.X) < (a.Width + b.Width) / 2 && Math.Abs(a.Y - b.Y) < (a.Height + b.Height) / 2;
            double r = a.Width / 2;
            if (b.Shape == Shape.Circle) r += b.Width / 2;
            double dx = b.Shape == Shape.Circle ? b.X - a.X : Math.Clamp(a.X, b.Left, b.Right) - a.X;
            double dy = b.Shape == Shape.Circle ? b.Y - a.Y : Math.Clamp(a.Y, b.Bottom, b.Top) - a.Y;
            return dx * dx + dy * dy < r * r;
        }
    }
}
