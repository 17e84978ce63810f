using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jypeli;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs a game frame by frame, presses keys through MonoGame's keyboard and reads private fields.</summary>
static class Apu
{
    private static readonly MethodInfo asetaNappaimet =
        typeof(Microsoft.Xna.Framework.Input.Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>Holds these keys, and no others, down for the given number of frames.</summary>
    public static void Pida(Game peli, int ruutuja, params Keys[] nappaimet)
    {
        asetaNappaimet.Invoke(null, new object[] { nappaimet.ToList() });
        Aja(peli, ruutuja);
    }

    /// <summary>Holds the keys down for the given number of frames, then lets them go for one.</summary>
    public static void Paina(Game peli, int ruutuja, params Keys[] nappaimet)
    {
        Pida(peli, ruutuja, nappaimet);
        Pida(peli, 1);
    }

    public static void Paina(Game peli, params Keys[] nappaimet) => Paina(peli, 1, nappaimet);

    /// <summary>Runs frames of exactly one update each: a late frame does not catch up with more.</summary>
    public static void Aja(Game peli, int ruutuja)
    {
        peli.MaxElapsedTime = peli.TargetElapsedTime;
        for (int i = 0; i < ruutuja; i++) peli.RunOneFrame();
    }

    public static T Lue<T>(object olio, string nimi) => (T)Kentta(olio, nimi).GetValue(olio);

    public static void Aseta(object olio, string nimi, object arvo) => Kentta(olio, nimi).SetValue(olio, arvo);

    public static object Kutsu(object olio, string nimi, params object[] parametrit) =>
        olio.GetType().GetMethod(nimi, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(olio, parametrit);

    private static FieldInfo Kentta(object olio, string nimi) =>
        olio.GetType().GetField(nimi, BindingFlags.NonPublic | BindingFlags.Instance);

    public static IEnumerable<T> Pelissa<T>(Game peli) => peli.Objects.OfType<T>();
}
