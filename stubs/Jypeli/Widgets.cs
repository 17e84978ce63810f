// Stand-in for the Jypeli engine (see README.md): widgets, drawn in screen units over the world.
using System;
using System.Collections.Generic;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace Jypeli
{
    public enum HorizontalAlignment
    {
        Center,
        Left,
        Right
    }
}

namespace Jypeli.Widgets
{
    public class Widget : GameObject
    {
        public Widget(double width, double height) : base(width, height) { }
    }

    /// <summary>A line of text, "Title: text" where a title is set, aligned in the label's box.</summary>
    public class Label : Widget
    {
        public Label() : this("") { }

        /// <summary>
        /// Here a label made from text alone has a zero-size box, so left and right alignment fall
        /// on its centre. Jypeli sizes such a label to fit its text.
        /// </summary>
        public Label(string text) : this(0, 0, text) { }

        public Label(double width, double height) : this(width, height, "") { }

        public Label(double width, double height, string text) : base(width, height)
        {
            Text = text;
        }

        public string Text { get; set; }
        public string Title { get; set; }
        public Color TextColor { get; set; } = Color.Black;
        public Font Font { get; set; } = Font.Default;
        public HorizontalAlignment HorizontalAlignment { get; set; }

        internal string Shown => string.IsNullOrEmpty(Title) ? Text : Title + ": " + Text;

        public void BindTo(IntMeter meter)
        {
            Text = meter.Value.ToString();
            meter.Changed += () => Text = meter.Value.ToString();
        }

        internal override void Draw(Game game, bool onScreen)
        {
            if (!IsVisible) return;
            double width = game.MeasureText(Shown, Font).X;
            double left = HorizontalAlignment == HorizontalAlignment.Left ? Left
                : HorizontalAlignment == HorizontalAlignment.Right ? Right - width : X - width / 2;
            game.DrawText(Shown, Font, new Vector(left, Y), TextColor.ToXna());
        }
    }

    /// <summary>A bar that fills from the bottom in proportion to its meter's Value / MaxValue.</summary>
    public class BarGauge : Widget
    {
        private DoubleMeter meter;

        public BarGauge(double width, double height) : base(width, height) { }

        public Color BarColor { get; set; } = Color.White;

        public void BindTo(DoubleMeter meter) => this.meter = meter;

        internal override void Draw(Game game, bool onScreen)
        {
            game.DrawTexture(game.ShapeTexture(Shape.Rectangle), Position, Width, Height, default, XnaColor.DimGray, true);
            double full = meter == null ? 0 : Math.Clamp(meter.Value / meter.MaxValue, 0, 1);
            game.DrawTexture(game.ShapeTexture(Shape.Rectangle), new Vector(X, Bottom + Height * full / 2), Width, Height * full,
                default, BarColor.ToXna(), true);
        }
    }

    /// <summary>A box in the middle of the screen; a left click or Enter closes it and raises Closed.</summary>
    public class MessageWindow : Widget
    {
        private readonly string message;

        public MessageWindow(string message) : base(0, 0)
        {
            this.message = message;
        }

        public event Action Closed;

        internal void Close(Game game)
        {
            game.Remove(this);
            Closed?.Invoke();
        }

        internal override void Draw(Game game, bool onScreen)
        {
            Vector size = game.MeasureText(message, Font.Default);
            Width = size.X + 40;
            Height = size.Y + 40;
            game.DrawTexture(game.ShapeTexture(Shape.Rectangle), Position, Width + 4, Height + 4, default, XnaColor.Black, true);
            game.DrawTexture(game.ShapeTexture(Shape.Rectangle), Position, Width, Height, default, XnaColor.WhiteSmoke, true);
            game.DrawText(message, Font.Default, new Vector(X - size.X / 2, Y), XnaColor.Black);
        }
    }

    /// <summary>Messages in a list at the top of the screen, each for a few seconds, in the colour it was added with.</summary>
    public class MessageDisplay
    {
        private const double shownFor = 4.0;
        private readonly List<(string Text, Color Color, double Shown)> messages = new List<(string, Color, double)>();

        public double X { get; set; }
        public Color TextColor { get; set; } = Color.Black;
        public Font Font { get; set; } = Font.Default;

        public void Add(string message) => messages.Add((message, TextColor, 0));

        internal void Clear() => messages.Clear();

        internal void Advance(double dt)
        {
            for (int i = 0; i < messages.Count; i++) messages[i] = (messages[i].Text, messages[i].Color, messages[i].Shown + dt);
            messages.RemoveAll(m => m.Shown > shownFor);
        }

        internal void Draw(Game game)
        {
            double y = Game.Screen.Top - 20;
            foreach (var m in messages)
            {
                Vector size = game.MeasureText(m.Text, Font);
                game.DrawText(m.Text, Font, new Vector(X - size.X / 2, y), m.Color.ToXna());
                y -= size.Y + 4;
            }
        }
    }
}
