/*
 * xUnit tests for a two-player space shooter, run on PhysicsGame, which moves each body by
 * velocity times the frame time and calls its contact handlers once when two bodies start
 * touching. Aloita runs the first frame, which builds the field, then parks every asteroid at rest
 * at (300, 250) so the ships can fly and shoot without them; Eteen places one body in ship 1's
 * line of fire. Keys are held for counted frames through Apu, and frames last 1/60 s, so most
 * frame counts here are timings, 60 to a second. Health, scores, special charge, speeds and flags
 * are read from private fields by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jypeli;
using Jypeli.Assets;
using Jypeli.Widgets;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

public class PeliTests
{
    private static Peli Aloita()
    {
        var peli = new Peli();
        Apu.Aja(peli, 1);
        // The asteroids are stopped and put in the top right corner, out of the ships' way.
        foreach (PhysicsObject a in Asteroidit(peli))
        {
            a.Stop();
            a.Position = new Vector(300, 250);
        }
        return peli;
    }

    /// <summary>
    /// Fields "alus1" and "alus2": ship 1 starts at the left facing right, ship 2 at the right
    /// facing left.
    /// </summary>
    private static PhysicsObject Alus(Peli peli, int kumpi) => Apu.Lue<PhysicsObject>(peli, "alus" + kumpi);

    /// <summary>
    /// Fields "p1healthmittari" and "p2healthmittari"; both start at 10 and each hit these tests
    /// count takes 1.
    /// </summary>
    private static DoubleMeter Health(Peli peli, int kumpi) => Apu.Lue<DoubleMeter>(peli, "p" + kumpi + "healthmittari");

    /// <summary>
    /// Tag is an object compared through ToString, so a body with a null tag would make this throw.
    /// </summary>
    private static List<PhysicsObject> Kappaleet(Peli peli, string tagi) =>
        Apu.Pelissa<PhysicsObject>(peli).Where(o => o.Tag.ToString() == tagi).ToList();

    /// <summary>
    /// The number after "asteroidi" acts as hits left in these tests: new asteroids carry 9, one
    /// bullet hit makes 8, and a hit at 1 breaks the asteroid into three.
    /// </summary>
    private static List<PhysicsObject> Asteroidit(Peli peli) =>
        Apu.Pelissa<PhysicsObject>(peli).Where(o => o.Tag.ToString().StartsWith("asteroidi")).ToList();

    /// <summary>Stops the body and puts it in front of player 1's ship, which faces right, its near side 60 units away.</summary>
    private static PhysicsObject Eteen(Peli peli, PhysicsObject kohde)
    {
        kohde.Stop();
        // The centre goes 90 + half the width ahead, so the near edge is always 90 from the ship's
        // centre: a 150-wide asteroid is centred 165 away.
        kohde.Position = Alus(peli, 1).Position + new Vector(90 + kohde.Width / 2, 0);
        return kohde;
    }

    /// <summary>
    /// Returns the live list, so counts taken before and after frames can be compared.
    /// </summary>
    private static List<(string Text, Color Color, double Shown)> Viestit(Game peli) =>
        Apu.Lue<List<(string Text, Color Color, double Shown)>>(peli.MessageDisplay, "messages");

    [Fact]
    public void AlkuKentallaOnAluksetReunatAsteroiditJaMittarit()
    {
        // Built without Aloita to see the field before the asteroids are moved.
        using var peli = new Peli();
        Apu.Aja(peli, 1);
        var tagit = Apu.Pelissa<PhysicsObject>(peli).Select(o => o.Tag.ToString()).ToList();
        Assert.All(new[] { "alus1", "alus2", "galaksi", "vasenreuna", "oikeareuna", "ylareuna", "alareuna" }, t => Assert.Contains(t, tagit));
        Assert.Equal(5, tagit.Count(t => t == "asteroidi9"));
        // Ships start 20 inside the left and right level edges, at y 0.
        Assert.Equal(new Vector(peli.Level.Left + 20, 0), Alus(peli, 1).Position);
        Assert.Equal(new Vector(peli.Level.Right - 20, 0), Alus(peli, 2).Position);
        Assert.Equal(3000, peli.Level.Background.Stars.Count);
        Assert.Equal(4, Apu.Pelissa<BarGauge>(peli).Count());
        // GetType() == typeof(Widget) leaves out Label and BarGauge, counting only plain animated
        // widgets.
        Assert.Equal(4, Apu.Pelissa<Widget>(peli).Count(w => w.GetType() == typeof(Widget) && w.Animation != null));
        // These are the round scores, which read "1" in red once player 1 wins a round.
        Assert.Equal(2, Apu.Pelissa<Label>(peli).Count(l => l.Text == "0"));
    }

    [Fact]
    public void AlusKaantyyJaKaasuttaaKunNappainOnPohjassa()
    {
        using var peli = Aloita();
        PhysicsObject alus1 = Alus(peli, 1), alus2 = Alus(peli, 2);
        // Pida sets the whole key state, so A for player 1 and Right for player 2 are down
        // together for 10 frames.
        Apu.Pida(peli, 10, Keys.A, Keys.Right);
        Assert.Equal(2, alus1.AngularVelocity);
        Assert.Equal(-2, alus2.AngularVelocity);
        // Turning lasts only while a key is down: one frame with no keys clears it.
        Apu.Pida(peli, 1);
        Assert.Equal(0, alus1.AngularVelocity);
        Assert.Equal(0, alus2.AngularVelocity);
        // 2 radians a second for 10 frames of 1/60 s.
        Assert.Equal(1 / 3.0 * 180 / Math.PI, alus1.Angle.Degrees, 3);
        // Ship 2 starts at 180 degrees and Right turns it clockwise by the same third of a radian.
        Assert.Equal(180 - 1 / 3.0 * 180 / Math.PI, alus2.Angle.Degrees, 3);

        Apu.Pida(peli, 30, Keys.W, Keys.Up);
        Assert.Same(Apu.Lue<Animation>(peli, "alus1_kaasu_tekst"), alus1.Animation);
        Assert.Same(Apu.Lue<Animation>(peli, "alus2_kaasu_tekst"), alus2.Animation);
        // Turned about 19 degrees up, ship 1 thrusts right and up; ship 2, near 161 degrees, left
        // and up.
        Assert.True(alus1.Velocity.X > 0 && alus1.Velocity.Y > 0);
        Assert.True(alus2.Velocity.X < 0 && alus2.Velocity.Y > 0);
        Assert.InRange(Kappaleet(peli, "ajopiste").Count, 8, 12);
        Apu.Pida(peli, 1);
        Assert.Same(Apu.Lue<Animation>(peli, "alus1_idle_tekst"), alus1.Animation);
        Assert.Same(Apu.Lue<Animation>(peli, "alus2_idle_tekst"), alus2.Animation);
        // Releasing thrust restores the idle animation and clears the thrust flag in the same
        // frame.
        Assert.False(Apu.Lue<bool>(peli, "alus1_kaasuttaa"));
    }

    [Fact]
    public void AmmusLahteeAluksenSuuntaanJaElaaPuolitoistaSekuntia()
    {
        using var peli = Aloita();
        Apu.Paina(peli, Keys.Tab, Keys.RightShift);
        PhysicsObject ammus1 = Assert.Single(Kappaleet(peli, "alus1ammus"));
        PhysicsObject ammus2 = Assert.Single(Kappaleet(peli, "alus2ammus"));
        // Speed 500 along each ship's facing, 0 degrees for ship 1 and 180 for ship 2; precision 6
        // absorbs rounding from the angle.
        Assert.Equal(500, ammus1.Velocity.X, 6);
        Assert.Equal(-500, ammus2.Velocity.X, 6);
        Assert.True(ammus1.X > Alus(peli, 1).X);
        // 87 frames after the shot the bullet must be gone, and ship 2's bullet must not have hit
        // ship 1.
        Apu.Aja(peli, 85);
        Assert.Empty(Kappaleet(peli, "alus1ammus"));
        Assert.Equal(10, Health(peli, 1).Value);
    }

    [Fact]
    public void AmmusVieAsteroidiltaOsumanJaViimeinenHajottaaSen()
    {
        using var peli = Aloita();
        PhysicsObject asteroidi = Asteroidit(peli)[0];
        // Enlarged to 150 so it fills the line of fire once Eteen places it.
        asteroidi.Size = new Vector(150, 150);
        Eteen(peli, asteroidi);
        // Tab held 12 frames gives a bullet time to reach it; PhysicsGame reports the contact
        // once, so one hit is counted.
        Apu.Paina(peli, 12, Keys.Tab);
        Assert.Equal("asteroidi8", asteroidi.Tag);
        Assert.Empty(Kappaleet(peli, "alus1ammus"));
        // The bullet is removed on impact and the explosion appears at the hit, right of ship 1.
        Assert.Contains(Apu.Pelissa<Explosion>(peli), e => e.X > Alus(peli, 1).X);

        // One hit left makes the next hit the breaking one.
        asteroidi.Tag = "asteroidi1";
        Apu.Paina(peli, 12, Keys.Tab);
        Assert.False(asteroidi.InGame);
        // Three pieces of 37.5 to 75, all of them asteroids.
        List<PhysicsObject> palat = Asteroidit(peli).Where(a => a.Width <= 75).ToList();
        Assert.Equal(3, palat.Count);
        Assert.All(palat, p => Assert.Equal("asteroidi9", p.Tag));
    }

    [Fact]
    public void AmmusToiseenAlukseenVieHealthinMuttaOmaanEi()
    {
        using var peli = Aloita();
        PhysicsObject alus2 = Eteen(peli, Alus(peli, 2));
        // The gauge is found by its x, 50 in from the screen's right edge; its private meter must
        // be player 2's health meter.
        BarGauge p2Mittari = Apu.Pelissa<BarGauge>(peli).Single(g => g.X == Game.Screen.Right - 50);
        Apu.Paina(peli, 12, Keys.Tab);
        Assert.Equal(9, Health(peli, 2).Value);
        Assert.Same(Health(peli, 2), Apu.Lue<DoubleMeter>(p2Mittari, "meter"));
        Assert.Equal(10, Health(peli, 1).Value);

        // Player 2's bullet starts inside his own ship and hurts only player 1.
        Apu.Paina(peli, 12, Keys.RightShift);
        // Ship 2 faces left toward ship 1, which loses one health while ship 2 keeps its 9.
        Assert.Equal(9, Health(peli, 2).Value);
        Assert.Equal(9, Health(peli, 1).Value);
    }

    [Fact]
    public void AsteroidiinOsuvaAlusMenettaaHealthia()
    {
        using var peli = Aloita();
        // The asteroid overlaps ship 2 for three frames, but PhysicsGame reports a contact only as
        // it begins, so the overlap costs one health, not three.
        Asteroidit(peli)[0].Position = Alus(peli, 2).Position;
        Apu.Aja(peli, 3);
        Assert.Equal(9, Health(peli, 2).Value);
        Assert.Equal(10, Health(peli, 1).Value);
    }

    [Fact]
    public void LisaaseAntaaJonkinNeljastaLisasta()
    {
        using var peli = Aloita();
        PhysicsObject alus1 = Alus(peli, 1);
        var saadut = new HashSet<string>();
        // Up to 80 pickups are tried until all four messages are seen; continue still counts a
        // try.
        for (int i = 0; i < 80 && saadut.Count < 4; i++)
        {
            // Health goes to 1 before each try, so a health pickup shows as 6, that is 1 + 5.
            Health(peli, 1).Value = 1;
            var ennen = (Apu.Lue<double>(peli, "p1special_reload_speed"), Apu.Lue<int>(peli, "alus1nopeus"), Apu.Lue<int>(peli, "p1kaanto_nopeus"));
            int viesteja = Viestit(peli).Count;
            // A pickup is a 25 by 25 body tagged "lisaase" placed on the ship; two frames let the
            // contact happen and remove it.
            var lisaase = new PhysicsObject(25, 25) { Tag = "lisaase", Position = alus1.Position };
            peli.Add(lisaase);
            Apu.Aja(peli, 2);
            Assert.True(lisaase.IsDestroyed);
            // A pickup may add no message; then another is tried.
            if (Viestit(peli).Count == viesteja) continue;
            var viesti = Viestit(peli).Last();
            Assert.Equal(Color.Red, viesti.Color);
            saadut.Add(viesti.Text);
            var nyt = (Apu.Lue<double>(peli, "p1special_reload_speed"), Apu.Lue<int>(peli, "alus1nopeus"), Apu.Lue<int>(peli, "p1kaanto_nopeus"));
            // Each message must change exactly one value by its step: reload speed +0.5, ship
            // speed +1000, turning speed +1; the health message changes none of the three.
            var odotettu = viesti.Text switch
            {
                "Pelaaja 1 special latausnopeus +" => (ennen.Item1 + 0.5, ennen.Item2, ennen.Item3),
                "Pelaaja 1 nopeus +" => (ennen.Item1, ennen.Item2 + 1000, ennen.Item3),
                "Pelaaja 1 kääntönopeus +" => (ennen.Item1, ennen.Item2, ennen.Item3 + 1),
                _ => ennen
            };
            Assert.Equal(odotettu, nyt);
            Assert.Equal(viesti.Text == "Pelaaja 1 health +" ? 6 : 1, Health(peli, 1).Value);
        }
        Assert.Equal(4, saadut.Count);
    }

    [Fact]
    public void SpecialLatautuuLaukeaaJaRajahtaa()
    {
        using var peli = Aloita();
        DoubleMeter teho = Apu.Lue<DoubleMeter>(peli, "p1specialTeho");
        // LeftShift held 100 frames charges the special; on release it is fired and the charge
        // meter goes back to 1.
        Apu.Paina(peli, 100, Keys.LeftShift);
        Assert.Equal(1, teho.Value);
        PhysicsObject special = Assert.Single(Kappaleet(peli, "alus1special"));
        // 5 + 100 x 0.5 = 55, a third of it wide.
        Assert.Equal(55 / 3.0, special.Width, 6);
        Assert.True(Apu.Lue<bool>(peli, "p1specialkentalla"));
        // Holding LeftShift while a special is out does not charge: the meter stays at 1 after 30
        // frames.
        Apu.Pida(peli, 30, Keys.LeftShift);
        Assert.Equal(1, teho.Value);

        // At 500 units a second the special is near x = -492 + 750 after 1.5 s, where it explodes
        // beside player 2's ship, which it does not touch, and pushes it away.
        PhysicsObject alus2 = Alus(peli, 2);
        // Placed 40 above the special's line, so it is beside the blast rather than in the way.
        alus2.Position = new Vector(250, 40);
        // After the release frame, 80 frames (about 1.33 s) leave the special flying and 95 (about
        // 1.58 s) see it gone, bracketing 1.5 s.
        Apu.Pida(peli, 50);
        Assert.False(special.IsDestroyed);
        Apu.Pida(peli, 15);
        Assert.True(special.IsDestroyed);
        Assert.False(Apu.Lue<bool>(peli, "p1specialkentalla"));
        // The blast pushes ship 2 upward, away from the line, without taking health.
        Assert.True(alus2.Velocity.Y > 0);
        Assert.Equal(10, Health(peli, 2).Value);
    }

    [Fact]
    public void SpecialinOsumaVieLeveytensaKolmanneksen()
    {
        using var peli = Aloita();
        PhysicsObject alus2 = Eteen(peli, Alus(peli, 2));
        PhysicsObject asteroidi = Asteroidit(peli)[0];
        // The asteroid is lifted 200 above ship 2, off the special's line.
        asteroidi.Position = alus2.Position + new Vector(0, 200);
        // Set straight to 55, the charge that 100 frames give in SpecialLatautuuLaukeaaJaRajahtaa,
        // so one press fires it.
        Apu.Lue<DoubleMeter>(peli, "p1specialTeho").Value = 55;
        Apu.Paina(peli, Keys.LeftShift);
        Apu.Aja(peli, 10);
        // 55 / 3 wide: (int)(18.3 / 3) = 6.
        Assert.Equal(4, Health(peli, 2).Value);
        // The special is removed on its hit and the flag cleared, so a new one may be fired.
        Assert.Empty(Kappaleet(peli, "alus1special"));
        Assert.False(Apu.Lue<bool>(peli, "p1specialkentalla"));

        Apu.Lue<DoubleMeter>(peli, "p1specialTeho").Value = 100;
        Eteen(peli, asteroidi);
        // Ship 2 is moved off the line so the asteroid takes this special.
        alus2.Position = new Vector(0, -300);
        Apu.Paina(peli, Keys.LeftShift);
        Apu.Aja(peli, 10);
        // 100 / 3 wide takes 11 hits: more than the asteroid's 9.
        Assert.False(asteroidi.InGame);
    }

    [Fact]
    public void OsunutSpecialEiMyohemminRajaytaUuttaSpecialia()
    {
        using var peli = Aloita();
        PhysicsObject alus2 = Eteen(peli, Alus(peli, 2));
        // LeftShift fires player 1's special and RightControl player 2's, with ship 2 right ahead
        // of ship 1, so the two hit each other's ships.
        Apu.Paina(peli, Keys.LeftShift, Keys.RightControl);
        Apu.Aja(peli, 12);
        Assert.Empty(Kappaleet(peli, "alus1special"));
        Assert.Empty(Kappaleet(peli, "alus2special"));

        // New specials fly past everything while the first ones' 1.5 s run out.
        alus2.Position = new Vector(0, -300);
        // The first pair is about 14 frames old now; its 90 frames run out during the next 82,
        // while the new pair stays younger than 90 frames and must remain.
        Apu.Paina(peli, Keys.LeftShift, Keys.RightControl);
        Apu.Aja(peli, 80);
        Assert.Single(Kappaleet(peli, "alus1special"));
        Assert.Single(Kappaleet(peli, "alus2special"));
        // The first specials' ended timers must not clear the flags of the new ones.
        Assert.True(Apu.Lue<bool>(peli, "p1specialkentalla"));
        Assert.True(Apu.Lue<bool>(peli, "p2specialkentalla"));
    }

    [Fact]
    public void NollaHealthVoittaaEranJaAlusPalaaKolmenSekunninPaasta()
    {
        using var peli = Aloita();
        PhysicsObject alus2 = Eteen(peli, Alus(peli, 2));
        // Health 1, so one bullet hit brings ship 2 to zero.
        Health(peli, 2).Value = 1;
        Apu.Paina(peli, 12, Keys.Tab);
        Assert.Equal(("Pelaaja 1 voitti erän!", Color.Red), (Viestit(peli).Last().Text, Viestit(peli).Last().Color));
        Assert.Equal(1, Apu.Lue<IntMeter>(peli, "p1Pisteet").Value);
        Assert.Contains(Apu.Pelissa<Label>(peli), l => l.Text == "1" && l.TextColor.Equals(Color.Red));
        Assert.Equal(0, Apu.Lue<IntMeter>(peli, "p2Pisteet").Value);
        // The destroyed ship leaves 50 "jamaa" bodies.
        Assert.Equal(50, Kappaleet(peli, "jamaa").Count);
        Assert.False(alus2.InGame);
        // Three seconds are 180 frames, so the ship is still away after 170 and back after 185, at
        // its start with full health.
        Apu.Aja(peli, 170);
        Assert.False(alus2.InGame);
        Apu.Aja(peli, 15);
        Assert.True(alus2.InGame);
        Assert.Equal(new Vector(peli.Level.Right - 20, 0), alus2.Position);
        Assert.Equal(10, Health(peli, 2).Value);

        // Player 2 dies a second after player 1: each death scores once, and player 1's ship is
        // still back three seconds after its own.
        PhysicsObject alus1 = Alus(peli, 1);
        Health(peli, 1).Value = 0;
        Apu.Aja(peli, 60);
        // No frame runs between this assignment and the checks, so the score must follow from
        // setting the meter itself.
        Health(peli, 2).Value = 0;
        Assert.Equal(2, Apu.Lue<IntMeter>(peli, "p1Pisteet").Value);
        Assert.Equal(1, Apu.Lue<IntMeter>(peli, "p2Pisteet").Value);
        // Ship 1's health hit zero 60 + 125 = 185 frames earlier, past its three seconds.
        Apu.Aja(peli, 125);
        Assert.True(alus1.InGame);
    }

    [Fact]
    public void ReunanYliMenevaTuleeVastakkaiseltaReunalta()
    {
        using var peli = Aloita();
        PhysicsObject alus1 = Alus(peli, 1), asteroidi = Asteroidit(peli)[0];
        alus1.X = -700;
        asteroidi.X = -612;
        asteroidi.Y = 0;
        var lisaase = new PhysicsObject(25, 25) { Tag = "lisaase", Position = new Vector(0, 484) };
        peli.Add(lisaase);
        // None of these bodies is moving, so their new positions come from the game's edge
        // handling alone, within 7 frames.
        Apu.Aja(peli, 7);
        Assert.Equal(612 - 80, alus1.X);
        Assert.Equal(612 - asteroidi.Width, asteroidi.X);
        Assert.Equal(-484 + 80, lisaase.Y);
    }

    [Fact]
    public void F1NayttaaOhjeetF2AloittaaAlustaJaEscapeLopettaa()
    {
        using var peli = Aloita();
        PhysicsObject vanhaAlus = Alus(peli, 1);
        Apu.Paina(peli, Keys.F1);
        string ohje = Apu.Lue<string>(Assert.Single(Apu.Pelissa<MessageWindow>(peli)), "message");
        Assert.Contains("A: käännä alusta vasemmalle", ohje);
        Assert.Contains("F2: uusi peli", ohje);

        // A special is charged and released before F2, so the restart must remove it too.
        Apu.Paina(peli, 30, Keys.LeftShift);
        Apu.Paina(peli, Keys.F2);
        Assert.False(vanhaAlus.InGame);
        Assert.True(Alus(peli, 1).InGame);
        Assert.Empty(Kappaleet(peli, "alus1special"));
        Assert.Empty(Apu.Pelissa<MessageWindow>(peli));
        // After the restart exactly one timer is in the game, so the old game's timers are not
        // left alongside the new ones.
        Assert.Single(peli.Timers);
        Assert.Equal(5, Asteroidit(peli).Count);

        bool lopetti = false;
        peli.Exiting += (s, e) => lopetti = true;
        // Escape during play exits the program.
        Apu.Paina(peli, Keys.Escape);
        Assert.True(lopetti);
    }
}
