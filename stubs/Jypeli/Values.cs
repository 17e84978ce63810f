// Stand-in for the Jypeli engine (see README.md): the value types that the games call, meters and timers.
using System;
using System.Numerics;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace Jypeli
{
    /// <summary>A point or a displacement in world or screen units, y up.</summary>
    public struct Vector
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Vector(double x, double y)
        {
            X = x;
            Y = y;
        }

        public static Vector FromLengthAndAngle(double length, Angle angle)
        {
            return new Vector(length * Math.Cos(angle.Radians), length * Math.Sin(angle.Radians));
        }

        /// <summary>
        /// The length is internal here, so game code cannot read it, unlike Jypeli, whose Vector
        /// makes Magnitude public.
        /// </summary>
        internal double Magnitude => Math.Sqrt(X * X + Y * Y);

        public static Vector operator +(Vector a, Vector b) => new Vector(a.X + b.X, a.Y + b.Y);
        public static Vector operator -(Vector a, Vector b) => new Vector(a.X - b.X, a.Y - b.Y);
        public static Vector operator *(Vector a, double k) => new Vector(a.X * k, a.Y * k);
        public static Vector operator /(Vector a, double k) => new Vector(a.X / k, a.Y / k);
    }

    /// <summary>An angle, counter-clockwise from the x axis.</summary>
    public struct Angle
    {
        internal readonly double Radians;

        internal Angle(double radians)
        {
            Radians = radians;
        }

        public static Angle StraightAngle => new Angle(Math.PI);

        public double Degrees => Radians * 180.0 / Math.PI;

        public static Angle operator +(Angle a, Angle b) => new Angle(a.Radians + b.Radians);
    }

    public struct Color
    {
        internal readonly byte R, G, B, A;

        internal Color(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        private static Color Of(XnaColor c) => new Color(c.R, c.G, c.B, c.A);

        internal static readonly Color Black = Of(XnaColor.Black);
        public static readonly Color White = Of(XnaColor.White);
        public static readonly Color LightCyan = Of(XnaColor.LightCyan);
        public static readonly Color Blue = Of(XnaColor.Blue);
        public static readonly Color Red = Of(XnaColor.Red);
        public static readonly Color Cyan = Of(XnaColor.Cyan);
        public static readonly Color MediumPurple = Of(XnaColor.MediumPurple);
        public static readonly Color Yellow = Of(XnaColor.Yellow);
        public static readonly Color YellowGreen = Of(XnaColor.YellowGreen);

        internal XnaColor ToXna(double alpha = 1.0) => new XnaColor(R, G, B, (byte)(A * alpha));
    }

    public static class RandomGen
    {
        private static readonly Random random = new Random();

        public static int NextInt(int max) => random.Next(max);
        public static int NextInt(int min, int max) => random.Next(min, max);
        public static double NextDouble(double min, double max) => min + random.NextDouble() * (max - min);
        public static Angle NextAngle() => new Angle(random.NextDouble() * 2 * Math.PI);
        public static bool NextBool() => random.Next(2) == 0;

        public static Color NextColor(Color a, Color b)
        {
            double t = random.NextDouble();
            byte Mix(byte x, byte y) => (byte)(x + (y - x) * t);
            return new Color(Mix(a.R, b.R), Mix(a.G, b.G), Mix(a.B, b.B), Mix(a.A, b.A));
        }
    }

    /// <summary>What Update(Time) is handed: the length of the frame.</summary>
    public struct Time
    {
        /// <summary>
        /// Only the frame length is kept here, and only internally, so a game's Update cannot read
        /// it, unlike Jypeli's Time, which exposes it publicly as SinceLastUpdate alongside the
        /// time since the game began.
        /// </summary>
        internal readonly double Seconds;

        internal Time(double seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>
    /// A value kept between MinValue and MaxValue. A change that brings it to MaxValue raises
    /// UpperLimit, one that brings it to MinValue raises LowerLimit.
    /// </summary>
    public class Meter<T> where T : struct, INumber<T>, IMinMaxValue<T>
    {
        private T value;

        public Meter(T value)
        {
            this.value = value;
        }

        public T MinValue { get; set; } = T.MinValue;
        public T MaxValue { get; set; } = T.MaxValue;

        public event Action UpperLimit;
        public event Action LowerLimit;
        internal event Action Changed;

        public T Value
        {
            get { return value; }
            set
            {
                T kept = T.Clamp(value, MinValue, MaxValue);
                if (kept == this.value) return;
                this.value = kept;
                Changed?.Invoke();
                if (kept == MaxValue) UpperLimit?.Invoke();
                else if (kept == MinValue) LowerLimit?.Invoke();
            }
        }
    }

    public class IntMeter : Meter<int>
    {
        public IntMeter(int value) : base(value) { }

        public static implicit operator int(IntMeter meter) => meter.Value;
    }

    public class DoubleMeter : Meter<double>
    {
        public DoubleMeter(double value) : base(value) { }

        public static implicit operator double(DoubleMeter meter) => meter.Value;
    }

    /// <summary>Raises Timeout every Interval seconds of game time while it runs.</summary>
    public class Timer
    {
        private double elapsed;
        private int timesLeft;

        public double Interval { get; set; } = 1.0;
        public event Action Timeout;

        /// <summary>Whether it runs: from Start until its last Timeout, or until the game clears its timers.</summary>
        public bool Enabled => Game.Instance.Timers.Contains(this);

        /// <summary>Repeats until the game clears its timers.</summary>
        public void Start() => Start(-1);

        /// <summary>Fires the given number of times, the first after Interval.</summary>
        public void Start(int times)
        {
            elapsed = 0;
            timesLeft = times;
            if (!Game.Instance.Timers.Contains(this)) Game.Instance.Timers.Add(this);
        }

        public static void SingleShot(double seconds, Action action)
        {
            Timer timer = new Timer { Interval = seconds };
            timer.Timeout += action;
            timer.Start(1);
        }

        internal void Advance(double dt)
        {
            elapsed += dt;
            if (elapsed < Interval - 1e-9) return;
            elapsed -= Interval;
            if (timesLeft > 0 && --timesLeft == 0) Game.Instance.Timers.Remove(this);
            Timeout?.Invoke();
        }
    }
}
