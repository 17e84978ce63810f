/*
 * xUnit tests for a two-player memory card game, driven through the Apu helpers: each test builds
 * a Muistipeli, advances it one update per frame, presses keys through MonoGame's static keyboard
 * and mouse state, and reads or calls private members by name. Kierros walks the start-up path
 * every round test shares: one frame shows the menu, KorttisarjaValittu picks its only object, a
 * frame shows the count options, MaaraValittu picks one by tag, and a last frame follows. Kaanna
 * turns a card by highlighting its slot through the private KorostaKortti and pressing Space, so
 * it bypasses arrow navigation. Private names are looked up as strings, so renaming a field breaks
 * these tests only at run time, with a NullReferenceException from a null FieldInfo.
 */
using System.Collections.Generic;
using System.Linq;
using Jypeli;
using Jypeli.Effects;
using Jypeli.Widgets;
using Muistipeli;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using XnaMouse = Microsoft.Xna.Framework.Input.Mouse;

public class MuistipeliTests
{
    /// <summary>The game as its start creates it, past the menu and the count screen, in a round of the given tag.</summary>
    private static Muistipeli.Muistipeli Kierros(string tagi)
    {
        // Each call makes a fresh game that the caller owns and disposes with using.
        var peli = new Muistipeli.Muistipeli();
        Apu.Aja(peli, 1);
        // Single throws unless the menu holds exactly one GameObject, and widgets count too
        // because Widget derives from GameObject, so any label added to the menu breaks every
        // round test.
        peli.KorttisarjaValittu(Apu.Pelissa<GameObject>(peli).Single());
        Apu.Aja(peli, 1);
        // Widgets are filtered out because the count screen also shows its question Label; Tag is
        // an object, so it is compared through ToString, and the options carry the tags "4", "2"
        // and "1".
        peli.MaaraValittu(Apu.Pelissa<GameObject>(peli).Single(o => !(o is Widget) && o.Tag.ToString() == tagi), 10);
        Apu.Aja(peli, 1);
        return peli;
    }

    private static Kortti[,] Kortit(Muistipeli.Muistipeli peli) => Apu.Lue<Kortti[,]>(peli, "kortit");

    /// <summary>
    /// Paikka reads as (row, column): Right from the starting (0, 0) gives (0, 1) in the arrow-key
    /// test.
    /// </summary>
    private static Paikka Korostettu(Muistipeli.Muistipeli peli) => Apu.Lue<Paikka>(peli, "korostettuKortti");

    /// <summary>Highlights the card at the place and turns it with Space.</summary>
    private static void Kaanna(Muistipeli.Muistipeli peli, Kortti kortti)
    {
        // Any slot can be highlighted this way, even one the arrow keys would skip.
        Apu.Kutsu(peli, "KorostaKortti", kortti.Paikka);
        // Paina holds Space one frame and releases it for one, so the next Kaanna makes a fresh
        // press rather than continuing a held key.
        Apu.Paina(peli, Keys.Space);
    }

    /// <summary>
    /// Cast on a two-dimensional array enumerates row by row, so [0] is the card of the pair nearer
    /// the top left; null slots are skipped because the grid has more slots than cards, 24 for 20.
    /// </summary>
    private static List<Kortti> Pari(Muistipeli.Muistipeli peli, int tunniste) =>
        Kortit(peli).Cast<Kortti>().Where(k => k != null && k.Tunniste == tunniste).ToList();

    /// <summary>
    /// Reads MessageDisplay's private list; the cast holds only while its element is a (string,
    /// Color, double) tuple, and Last throws if no message has been added.
    /// </summary>
    private static string Viesti(Game peli) =>
        Apu.Lue<List<(string Text, Color Color, double Shown)>>(peli.MessageDisplay, "messages").Last().Text;

    [Fact]
    public void ValikossaSarjanKuvaVaihtuuKursorinAlla()
    {
        using var peli = new Muistipeli.Muistipeli();
        Apu.Aja(peli, 1);
        GameObject sarja = Assert.Single(Apu.Pelissa<GameObject>(peli));
        Assert.Equal("elaimet", sarja.Tag);
        // The test expects the point (512, 313) to lie over the set's picture and (10, 10) to lie
        // outside it.
        XnaMouse.SetPosition(512, 313);
        Apu.Aja(peli, 1);
        // Same needs LoadTexture to hand back one instance per name; the hovered picture is the
        // name with a trailing underscore.
        Assert.Same(peli.LoadTexture("elaimet_"), sarja.Image.Texture);
        XnaMouse.SetPosition(10, 10);
        Apu.Aja(peli, 1);
        Assert.Same(peli.LoadTexture("elaimet"), sarja.Image.Texture);

        bool lopetti = false;
        // Escape in the menu ends the program, whereas during a round it returns to the menu, as
        // EscapeKierroksellaPalaaValikkoon checks.
        peli.Exiting += (s, e) => lopetti = true;
        Apu.Paina(peli, Keys.Escape);
        Assert.True(lopetti);
    }

    [Fact]
    public void SarjanValintaKysyyKorttienMaaran()
    {
        using var peli = new Muistipeli.Muistipeli();
        Apu.Aja(peli, 1);
        peli.KorttisarjaValittu(Apu.Pelissa<GameObject>(peli).Single());
        Apu.Aja(peli, 1);
        Assert.Contains(Apu.Pelissa<Label>(peli), l => l.Text == "Kuinka monta korttia?");
        // Exactly these three tags, in this order, are the non-widget objects, so the card-set
        // object must be gone from the game by this frame.
        Assert.Equal(new[] { "4", "2", "1" }, Apu.Pelissa<GameObject>(peli).Where(o => !(o is Widget)).Select(o => o.Tag));
        // LataaKuvat is private and its int result comes back boxed; Equal then compares as
        // objects, so only an int 10 matches.
        Assert.Equal(10, Apu.Kutsu(peli, "LataaKuvat"));
    }

    [Fact]
    public void MaaranValintaAloittaaKierroksen()
    {
        // Tag "4" must deal 4 cards, "2" deals 10 and "1" deals 20; each game is disposed at the
        // end of its pass.
        foreach (var (tagi, maara) in new[] { ("4", 4), ("2", 10), ("1", 20) })
        {
            using var peli = Kierros(tagi);
            Kortti[,] kortit = Kortit(peli);
            List<Kortti> pelissa = Apu.Pelissa<Kortti>(peli).ToList();
            Assert.Equal(maara, pelissa.Count);
            // Every identifier sits on exactly two cards, and the next check demands identifiers 0
            // to maara / 2 - 1 with no gap.
            Assert.All(pelissa.GroupBy(k => k.Tunniste), pari => Assert.Equal(2, pari.Count()));
            Assert.Equal(Enumerable.Range(0, maara / 2), pelissa.Select(k => k.Tunniste).Distinct().OrderBy(t => t));
            // Cards fill the grid row by row; the empty slots are the last ones.
            Assert.Equal(Enumerable.Range(0, maara), Enumerable.Range(0, kortit.Length).Where(i => kortit[i / kortit.GetLength(1), i % kortit.GetLength(1)] != null));
            Assert.All(pelissa, k => Assert.Equal(Kortti.PuoliEsilla.Taka, k.KumpiPuoliEsilla()));
        }

        using var kierros = Kierros("1");
        // Twenty cards get a 4 by 6 grid, leaving four empty slots at the end of the last row.
        Assert.Equal(new[] { 4, 6 }, new[] { Kortit(kierros).GetLength(0), Kortit(kierros).GetLength(1) });
        // Shown joins Title and Text with ": ", so "Pelaaja 1 pisteet: 0" can come from a titled
        // label whose Text is only the number.
        var tekstit = Apu.Pelissa<Label>(kierros).Select(l => l.Shown).ToList();
        Assert.Contains("Pelaaja 1 pisteet: 0", tekstit);
        Assert.Contains("Pelaaja 2 voitot: 0", tekstit);
        Assert.Contains("Vuorossa nyt", tekstit);
        Assert.Contains("Pelaaja 1", tekstit);
        Assert.Equal("Pelaaja 1 aloittaa pelin!", Viesti(kierros));
    }

    [Fact]
    public void NuolinappaimetSiirtavatKorostustaJaKiertavatReunoilla()
    {
        using var peli = Kierros("1");
        // The highlighter object must move onto whichever card is highlighted.
        GameObject korostus = Apu.Lue<GameObject>(peli, "highlighter");
        Apu.Paina(peli, Keys.Right);
        Assert.Equal(new Paikka(0, 1), Korostettu(peli));
        Assert.Equal(Kortit(peli)[0, 1].Position, korostus.Position);
        // From (0, 1) the first Left reaches (0, 0) and the second wraps to the row's last card,
        // (0, 5).
        Apu.Paina(peli, Keys.Left);
        Apu.Paina(peli, Keys.Left);
        Assert.Equal(new Paikka(0, 5), Korostettu(peli));
        // Up from the top row wraps to the bottom, but (3, 5) is empty, so the highlight lands on
        // (2, 5), the card above it.
        Apu.Paina(peli, Keys.Up);
        Assert.Equal(new Paikka(2, 5), Korostettu(peli));
        Assert.Equal(Kortit(peli)[2, 5].Position, korostus.Position);
    }

    [Fact]
    public void TyhjaanPaikkaanEiJoudutaMistaanSuunnasta()
    {
        // 20 cards in 6 columns: the last row holds two cards, (3,0) and (3,1).
        using var peli = Kierros("1");
        void Siirra(Paikka mista, Keys nappain, Paikka minne)
        {
            Apu.Kutsu(peli, "KorostaKortti", mista);
            Apu.Paina(peli, nappain);
            Assert.Equal(minne, Korostettu(peli));
        }
        // Left from the short row's first card wraps to that row's last card, (3, 1), not to the
        // empty (3, 5).
        Siirra(new Paikka(3, 0), Keys.Left, new Paikka(3, 1));
        Siirra(new Paikka(3, 1), Keys.Right, new Paikka(3, 0));
        // Up from row 0 would wrap onto the empty (3, 4), so (2, 4) is taken; Down from there
        // skips the same slot back to row 0.
        Siirra(new Paikka(0, 4), Keys.Up, new Paikka(2, 4));
        Siirra(new Paikka(2, 4), Keys.Down, new Paikka(0, 4));
    }

    [Fact]
    public void ValilyontiKaantaaKortinAnimoiden()
    {
        using var peli = Kierros("1");
        // The highlight starts on the top-left card, so Space turns this one.
        Kortti kortti = Kortit(peli)[0, 0];
        Apu.Paina(peli, Keys.Space);
        Assert.True(kortti.OnkoLiikkeessa());
        Assert.True(kortti.Width < 50);
        // 3 units a frame: the 50-wide card turns after 16 frames and is whole again after 32.
        Apu.Aja(peli, 10);
        Assert.Equal(Kortti.PuoliEsilla.Taka, kortti.KumpiPuoliEsilla());
        Apu.Aja(peli, 10);
        Assert.Equal(Kortti.PuoliEsilla.Kuva, kortti.KumpiPuoliEsilla());
        Assert.Same(kortti.KuvaPuoliTekstuuri, kortti.Image);
        Apu.Aja(peli, 10);
        Assert.False(kortti.OnkoLiikkeessa());
        // Precision 0 rounds both values, so a width within half a unit of 50 passes.
        Assert.Equal(50, kortti.Width, 0);
    }

    [Fact]
    public void KaannettyaLiikkuvaaTaiPoistettuaKorttiaEiKaanneta()
    {
        using var peli = Kierros("1");
        Kortti kortti = Kortit(peli)[0, 0];
        Apu.Paina(peli, Keys.Space);
        // The second Space hits the card already turning and is ignored, so kaannetyt keeps one
        // card.
        Apu.Paina(peli, Keys.Space);
        Assert.Single(Apu.Lue<List<Kortti>>(peli, "kaannetyt"));
        // After 80 frames the card lies face up and still; Space on it must not start a turn back.
        Apu.Aja(peli, 80);
        Apu.Paina(peli, Keys.Space);
        Assert.False(kortti.OnkoLiikkeessa());
        Assert.Equal(Kortti.PuoliEsilla.Kuva, kortti.KumpiPuoliEsilla());

        Kortti poistettu = Kortit(peli)[0, 1];
        // PoistettuPelista is set directly, without a match, so only the removal guard is tested.
        poistettu.PoistettuPelista = true;
        Apu.Paina(peli, Keys.Right);
        Assert.False(peli.VoikoKorttiaKaantaa(poistettu));
        // Space on the removed card must start no animation, agreeing with VoikoKorttiaKaantaa.
        Apu.Paina(peli, Keys.Space);
        Assert.False(poistettu.OnkoLiikkeessa());
    }

    [Fact]
    public void PariRajahtaaJaVuorossaOlevaSaaPisteenJaPitaaVuoron()
    {
        using var peli = Kierros("1");
        List<Kortti> pari = Pari(peli, 3);
        Kaanna(peli, pari[0]);
        Kaanna(peli, pari[1]);
        // Removal is checked two frames after the second press, long before a 32-frame turn ends,
        // so the match must be settled within those frames, not after the animation.
        Assert.All(pari, k => Assert.True(k.PoistettuPelista));
        Assert.Equal(2, Apu.Pelissa<ExplosionSystem>(peli).Count());
        Assert.Equal(1, Apu.Lue<IntMeter>(peli, "pelaajan1Pisteet").Value);
        Assert.Equal(0, Apu.Lue<IntMeter>(peli, "pelaajan2Pisteet").Value);
        Assert.Equal("Pelaaja 1", Apu.Lue<Label>(peli, "vuoronaytto").Text);
        Assert.Contains(Apu.Pelissa<Label>(peli), l => l.Shown == "Pelaaja 1 pisteet: 1");
    }

    [Fact]
    public void EriKortitKaantyvatTakaisinJaVuoroVaihtuu()
    {
        using var peli = Kierros("1");
        // Cards from three different pairs, so none of them match each other.
        Kortti eka = Pari(peli, 0)[0], toka = Pari(peli, 1)[0], kolmas = Pari(peli, 2)[0];
        Kaanna(peli, eka);
        Kaanna(peli, toka);
        Kaanna(peli, kolmas);
        // With two unmatched cards face up, a third cannot be turned.
        Assert.False(kolmas.OnkoLiikkeessa());
        // The turn back is delayed: after 100 frames toka is still face up, after 160 both show
        // their backs.
        Apu.Aja(peli, 100);
        Assert.Equal(Kortti.PuoliEsilla.Kuva, toka.KumpiPuoliEsilla());
        Apu.Aja(peli, 60);
        Assert.All(new[] { eka, toka }, k => Assert.Equal(Kortti.PuoliEsilla.Taka, k.KumpiPuoliEsilla()));
        // The miss passes the turn to player 2, which also swaps the highlighter's image to the
        // hightlight2Kuva field and starts an ExplosionSystem with the pelaaja2 texture.
        Assert.Equal("Pelaaja 2", Apu.Lue<Label>(peli, "vuoronaytto").Text);
        Assert.Same(Apu.Lue<Image>(peli, "hightlight2Kuva"), Apu.Lue<GameObject>(peli, "highlighter").Image);
        Assert.Contains(Apu.Pelissa<ExplosionSystem>(peli), e => e.ParticleImage.Texture == peli.LoadTexture("pelaaja2"));
        // Once both cards are back, turning is allowed again.
        Kaanna(peli, kolmas);
        Assert.True(kolmas.OnkoLiikkeessa());
    }

    [Fact]
    public void ViimeinenPariPaattaaKierroksenJaVoittoNakyy()
    {
        using var peli = Kierros("4");
        // Tag "4" deals two pairs, identifiers 0 and 1, and player 1 finds both without losing the
        // turn.
        Kaanna(peli, Pari(peli, 0)[0]);
        Kaanna(peli, Pari(peli, 0)[1]);
        Kaanna(peli, Pari(peli, 1)[0]);
        Kaanna(peli, Pari(peli, 1)[1]);
        // The window must appear within Paina's two frames after the last press.
        MessageWindow ikkuna = Assert.Single(Apu.Pelissa<MessageWindow>(peli));
        // The comparison is exact, including the newline and the trailing space.
        Assert.Equal("Peli päättyi\nPelaaja 1 voitti! ", Apu.Lue<string>(ikkuna, "message"));
        Apu.Paina(peli, Keys.Enter);
        Assert.Empty(Apu.Pelissa<MessageWindow>(peli));
        // After Enter, four cards that are not removed are in play again.
        Assert.Equal(4, Apu.Pelissa<Kortti>(peli).Count(k => !k.PoistettuPelista));
        Assert.Contains(Apu.Pelissa<Label>(peli), l => l.Shown == "Pelaaja 1 voitot: 1");
        Assert.Contains(Apu.Pelissa<Label>(peli), l => l.Shown == "Pelaaja 2 voitot: 0");
    }

    [Fact]
    public void TasapeliEiAnnaVoittoa()
    {
        using var peli = Kierros("4");
        // The scores are forced to a tie and KaikkiLoydetty is called directly, as if the last
        // pair had been found; one frame then shows the window.
        Apu.Lue<IntMeter>(peli, "pelaajan1Pisteet").Value = 1;
        Apu.Lue<IntMeter>(peli, "pelaajan2Pisteet").Value = 1;
        peli.KaikkiLoydetty();
        Apu.Aja(peli, 1);
        Assert.Equal("Peli päättyi\nTasapeli! ", Apu.Lue<string>(Apu.Pelissa<MessageWindow>(peli).Single(), "message"));
        Apu.Paina(peli, Keys.Enter);
        // A draw adds a win to neither player.
        Assert.Contains(Apu.Pelissa<Label>(peli), l => l.Shown == "Pelaaja 1 voitot: 0");
        Assert.Contains(Apu.Pelissa<Label>(peli), l => l.Shown == "Pelaaja 2 voitot: 0");
    }

    [Fact]
    public void EscapeKierroksellaPalaaValikkoon()
    {
        using var peli = Kierros("2");
        // Escape mid-round removes every card and shows the menu's single set object again.
        Apu.Paina(peli, Keys.Escape);
        Assert.Empty(Apu.Pelissa<Kortti>(peli));
        Assert.Equal("elaimet", Assert.Single(Apu.Pelissa<GameObject>(peli)).Tag);
    }
}
