/*
 * Runs a two-player memory card game on Jypeli: a card-set menu, then a card-count menu, then a
 * grid of face-down cards. Begin creates both players once and opens the menu. Choosing a set
 * counts its files under Content, and choosing a count derives montakoKorttia and calls
 * AloitaUusiPeli, which rebuilds the grid, counters, turn display and highlighter and binds the
 * game keys. Arrows or touch move the highlight over kortit, and Space or touch flips a card.
 * kaannetyt collects two flipped cards, which either score and keep the turn or flip back after a
 * timer and pass it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Jypeli;
using Jypeli.Controls;
using Microsoft.Xna.Framework.Graphics;
using Jypeli.Effects;
using Jypeli.Widgets;

namespace Muistipeli
{
/// <summary>
/// Muistipeli, jossa pelaajien muisti testataan. Peli on kahden pelaajan moninpeli.
/// </summary>
public class Muistipeli : Game
{
    /// <summary>
    /// Seconds a mismatched pair stays face up before PiilotaKaannetyt turns it back.
    /// </summary>
    private const double aikaaEnnenPiilottamista = 2.0;

    private List<GameObject> valikonKohdat;
    private int montakoRivia;
    private int montakoSaraketta;
    /// <summary>
    /// Card grid indexed [row, column]. Cells after the last dealt card are null, so the final row
    /// may be partly empty and readers must skip nulls or go through TarkistaKortinNro.
    /// </summary>
    private Kortti[,] kortit;
    private Paikka korostettuKortti;
    private int montakoKorttia;
    /// <summary>
    /// How many cards carry each identifier, indexed by identifier. AnnaTunniste stops at two per
    /// identifier, which is what turns every identifier into a pair.
    /// </summary>
    private int[] montakoKutakinKorttitunnusta;
    /// <summary>
    /// Last arrow direction, read by TultiinNullViitteeseen to decide where to jump when a move
    /// lands on an empty cell.
    /// </summary>
    private Suunta mihinSuuntaanMenossa;
    private GameObject highlighter;
    /// <summary>
    /// Face-up cards of the current attempt. It holds at most two and is cleared on a match in
    /// PariLoytyi and on a mismatch in PiilotaKaannetyt.
    /// </summary>
    private List<Kortti> kaannetyt;
    private Timer piilotusAjastin;
    private string korttisarja;
    /// <summary>
    /// Players are created once in Begin and survive new games, so their Pisteet values count wins
    /// across rounds, while the IntMeters below are recreated for each game.
    /// </summary>
    private Pelaaja pelaaja1;
    private Pelaaja pelaaja2;
    private IntMeter pelaajan1Pisteet;
    private IntMeter pelaajan2Pisteet;
    private Pelaaja vuorossaOlevaPelaaja;
    private Label vuoronaytto;
    /// <summary>
    /// Counts matched cards. Its upper limit is montakoKorttia, and reaching it triggers
    /// KaikkiLoydetty.
    /// </summary>
    private IntMeter korttejaLoydetty;

    private double korttienVali = 20.0;
    private double kortinLeveys = 50.0;
    private double kortinKorkeus = 70.0;

    /// <summary>
    /// Sounds and images are loaded once when the game object is constructed and reused across
    /// screens.
    /// </summary>
    private SoundEffect pariLoytyiAani = Game.LoadSoundEffect("blim");
    private SoundEffect kortinKaantoAani = Game.LoadSoundEffect("blop");
    private SoundEffect liikkumisAani = Game.LoadSoundEffect("brr");
    private SoundEffect vuoroVaihtuuAani = Game.LoadSoundEffect("kolmisointu");

    private Image elainKuva = Game.LoadImage("elaimet");
    private Image ihmisKuva = Game.LoadImage("ihmiset");
    private Image highlight1Kuva = Game.LoadImage("highlight1");
    private Image hightlight2Kuva = Game.LoadImage("highlight2");
    private Image takaTekstuuri = Game.LoadImage("taka");
    private Image jypeliLogo = Game.LoadImage("jypeli");
    private Image peliLogo = Game.LoadImage("muistipeli2");
    /// <summary>
    /// The three size-option images. Their Tags "4", "2" and "1", set in PelinKorttienMaara, become
    /// divisors in MaaraValittu.
    /// </summary>
    private Image vahanImage = Game.LoadImage("4");
    private Image sopivastiImage = Game.LoadImage("2");
    private Image paljonImage = Game.LoadImage("1");

    /// <summary>
    /// Suunta, johon korostusta liikutetaan
    /// </summary>
    public enum Suunta
    {
        Vasen = 0,
        Oikea = 1,
        Ylos = 2,
        Alas = 3,
    }

    public override void Begin()
    {
        // Players must exist before any game starts, because LisaaLaskurit reads their Pisteet.
        LisaaPelaajat(2);
        Valikko();
    }

    public void NaytaJypeli()
    {
        Level.Width = 800.0; // Ikkunan leveys pikseleinä
        Level.Height = 480.0; // Ikkunan korkeus pikseleinä
        Level.BackgroundColor = Color.White;

        // Splash screen: a single stationary particle of the logo at fixed scale 400 with a 5
        // second lifetime. The menu follows after 5.5 seconds, once the logo has gone.
        ExplosionSystem jypeliRajahdys = new ExplosionSystem(jypeliLogo, 1);
        jypeliRajahdys.ParticleImage = jypeliLogo;
        jypeliRajahdys.MaxAcceleration = 0;
        jypeliRajahdys.MaxLifetime = 5;
        jypeliRajahdys.MaxRotation = 0;
        jypeliRajahdys.MaxRotationSpeed = 0;
        jypeliRajahdys.MaxScale = 400;
        jypeliRajahdys.MaxVelocity = 0;
        jypeliRajahdys.MinAcceleration = 0;
        jypeliRajahdys.MinLifetime = 5;
        jypeliRajahdys.MinRotation = 0;
        jypeliRajahdys.MinRotationSpeed = 0;
        jypeliRajahdys.MinScale = 400;
        jypeliRajahdys.MinVelocity = 0;
        Add(jypeliRajahdys);
        jypeliRajahdys.AddEffect(new Vector(0, 0), 1);

        Timer.SingleShot(5.5, Valikko);
    }

    public void Valikko()
    {
        ClearAll();
        
        // The menu uses a larger level than the game, and ZoomToLevel at the end fits the camera
        // to it.
        Level.Width = 2000.0;
        Level.Height = 1500.0;
        valikonKohdat = new List<GameObject>();
        Level.BackgroundColor = Color.White;

        GameObject elain = new GameObject(538.0, 256.0);
        elain.Image = elainKuva;
        // The Tag is both the content folder name of the set and the base of its hover image name.
        elain.Tag = "elaimet";
        // Places the item's bottom edge 10 units above the centre.
        elain.Y = elain.Height / 2 + 10;
        valikonKohdat.Add(elain);

        foreach (GameObject valikonKohta in valikonKohdat)
        {
            Add(valikonKohta);
            // Passes the clicked object itself so KorttisarjaValittu can read its Tag.
            Mouse.ListenOn(valikonKohta, MouseButton.Left, ButtonState.Pressed, KorttisarjaValittu, null, valikonKohta);
        }

        ValikonOhjaimet();
        Camera.ZoomToLevel();
    }


    public void KorttisarjaValittu(GameObject mitaPainettiin)
    {
        // The set name must be stored before PelinKorttienMaara, because LataaKuvat builds its
        // directory path from it.
        korttisarja = mitaPainettiin.Tag.ToString();

        PelinKorttienMaara();
    }

    public void ValikonOhjaimet()
    {
        Mouse.IsCursorVisible = true;
        // Hover highlighting is recomputed on every mouse movement.
        Mouse.ListenMovement(1, ValikossaLiikkuminen, null);
        // In the menus Escape exits. AsetaNappaimet rebinds it to return to the menu during a
        // game.
        Keyboard.Listen(Key.Escape, ButtonState.Pressed, Lopeta, "");
    }


    public void ValikossaLiikkuminen(AnalogState hiirenTila)
    {
        foreach (GameObject valikonKohta in valikonKohdat)
        {
            if (Mouse.IsCursorOn(valikonKohta))  //If mouse is on something that is selectable
            {
              
                // A hovered item gets the image named by its Tag plus an underscore, and the
                // others get the plain image back. Both are loaded again on every movement event.
                valikonKohta.Image  = Game.LoadImage(valikonKohta.Tag.ToString() + "_");
            }
            else
            {
                valikonKohta.Image = Game.LoadImage(valikonKohta.Tag.ToString());

            }
        }
    }

    public void PelinKorttienMaara()
    {   
        // Counted before the screen is cleared. The count is then handed to every option's click
        // handler and to the touch handler.
        int montakoKuvaa = LataaKuvat();
        ClearAll();
        valikonKohdat.Clear();
        Level.Width = 800.0; // Ikkunan leveys pikseleinä
        Level.Height = 480.0; // Ikkunan korkeus pikseleinä
        Level.BackgroundColor = Color.White;

        Label korttienMaaraKysymys = new Label("Kuinka monta korttia?");
        korttienMaaraKysymys.Position = new Vector(0.0, 0.0);
        Add(korttienMaaraKysymys);

        GameObject vahan = new GameObject(vahanImage.Width, vahanImage.Height);
        vahan.Image = vahanImage;
        vahan.Tag = "4";
        valikonKohdat.Add(vahan); 

        GameObject sopivasti = new GameObject(sopivastiImage.Width, sopivastiImage.Height);
        sopivasti.Image = sopivastiImage;
        sopivasti.Tag = "2";
        valikonKohdat.Add(sopivasti);

        GameObject paljon = new GameObject(paljonImage.Width, paljonImage.Height);
        paljon.Image = paljonImage;
        paljon.Tag = "1";
        valikonKohdat.Add(paljon);


        int i = 0;
        foreach (GameObject valikonKohta in valikonKohdat)
        {
            Add(valikonKohta);
            // Stacks the options downwards. With three items of height h, item i is centred at
            // 3h/2 - (h + 20)i - 10, so neighbours sit h + 20 apart.
            valikonKohta.Position = new Vector(0.0, valikonKohdat.Count * (valikonKohta.Height / 2) - ((valikonKohta.Height + 20) * i) - 10);
            Mouse.ListenOn(valikonKohta, MouseButton.Left, ButtonState.Pressed, MaaraValittu, null, valikonKohta, montakoKuvaa);

            i++;
        }
        // Touch presses are hit-tested against the options by the Touch overload of MaaraValittu.
        TouchPanel.Listen(ButtonState.Pressed, MaaraValittu, null, montakoKuvaa);


        ValikonOhjaimet();
        Camera.ZoomToLevel();
    }

    /// <summary>
    /// Asettaa montakoKorttia määrän, millä parilukumäärä on kaksin verroin tästä
    /// </summary>
    /// <param name="kosketus">Kosketus josta kosketusten sijaintia maailmassa otetaan</param>
    /// <param name="montakoKuvaaSarjassa">Montako kuvaa on kuvasarjassa</param>
    public void MaaraValittu(Jypeli.WP7.Touch kosketus, int montakoKuvaaSarjassa)
    {
        // Compares the touch's world position with each item's edges. A touch outside every item
        // does nothing.
        foreach (GameObject valikonKohta in valikonKohdat)
        {
            if (kosketus.PositionOnWorld.X < valikonKohta.Right && kosketus.PositionOnWorld.X > valikonKohta.Left &&
                kosketus.PositionOnWorld.Y < valikonKohta.Top && kosketus.PositionOnWorld.Y > valikonKohta.Bottom)
            {
                MaaraValittu(valikonKohta, montakoKuvaaSarjassa);
            }
        }
    }

    public void MaaraValittu(GameObject mitaPainettiin, int montakoKuvaaSarjassa)
    {
        // The Tag divides the number of images, the result is rounded down and then doubled to
        // give whole pairs. With 10 images, Tag "4" gives floor(2.5) = 2 pairs, so 4 cards. Tag
        // "2" gives 5 pairs, so 10 cards, and Tag "1" gives 20 cards.
        montakoKorttia = 2 * (int)(Math.Floor(1.0 / int.Parse(mitaPainettiin.Tag.ToString()) * montakoKuvaaSarjassa)); // Korttien määrä
        AloitaUusiPeli();
    }

    public void AloitaUusiPeli()
    {

        ClearAll(); // Tyhjennetään aina vanhat jäljet

        Level.BackgroundColor = Color.LightCyan; //Taustavärin muutos

        // The timer must exist before any card can be flipped, since KaannaKortti starts it.
        LisaaPiilotusajastin();

        // Gives about 1.5 times as many columns as rows. For 10 cards, floor(sqrt 10) = 3 and
        // floor(1.5 * 3) = 4 columns, then ceil(10 / 4) = 3 rows. That makes 12 cells, and the
        // last 2 stay null.
        montakoSaraketta = (int)Math.Sqrt(montakoKorttia);
        montakoSaraketta = (int)Math.Floor(1.5 * montakoSaraketta);
        montakoRivia = (int)Math.Ceiling((double)montakoKorttia / (double)montakoSaraketta);

        kortit = new Kortti[montakoRivia, montakoSaraketta];
        // One counter per pair identifier, so identifiers run from 0 to montakoKorttia / 2 - 1.
        montakoKutakinKorttitunnusta = new int[montakoKorttia / 2];

        KortitRuudulle();
        // Order matters here. LisaaLaskurit needs montakoKorttia for the found-card limit, and
        // PeliKayntiin needs the highlighter and turn label created before it.
        LisaaLaskurit();

        LisaaVuoronaytto();

        
        LisaaHighLighter();

        // The level is one cell (card plus gap) per column and per row. For the 10-card grid that
        // is 4 * 70 = 280 wide by 3 * 90 = 270 high.
        Level.Width = montakoSaraketta * (korttienVali + kortinLeveys);
        Level.Height = montakoRivia * (korttienVali + kortinKorkeus);
        Camera.ZoomToLevel();

        PeliKayntiin();
        AsetaNappaimet();
    }

    /// <summary>
    /// Lisää ajastin, jolla voidaan piilottaa väärin heti arvatut kaksi korttia
    /// </summary>
    public void LisaaPiilotusajastin()
    {
        piilotusAjastin = new Timer();
        // Calls PiilotaKaannetyt when the interval passes after each Start(1) in KaannaKortti.
        piilotusAjastin.Interval = aikaaEnnenPiilottamista;
        piilotusAjastin.Timeout += PiilotaKaannetyt;
    }

    /// <summary>
    /// Lisää laskurin, joka kertoo montako paria kullakin pelaajalla on
    /// </summary>
    public void LisaaLaskurit()
    {
        // Per-game pair counters, starting from zero every round.
        pelaajan1Pisteet = new IntMeter(0);

        Label pelaajan1PisteetOtsikko = new Label(200, 30);
        pelaajan1PisteetOtsikko.Title = "Pelaaja 1 pisteet";
        pelaajan1PisteetOtsikko.HorizontalAlignment = HorizontalAlignment.Left;

        // The wins text is taken once from Pelaaja.Pisteet, so a win counted in KaikkiLoydetty
        // shows only after AloitaUusiPeli rebuilds these labels.
        Label pelaajan1Voitot = new Label(200, 30, pelaaja1.Pisteet.ToString());
        pelaajan1Voitot.Title = "Pelaaja 1 voitot";
        pelaajan1Voitot.HorizontalAlignment = HorizontalAlignment.Left;

        pelaajan1PisteetOtsikko.X = Game.Screen.Left + 140;
        pelaajan1PisteetOtsikko.Y = Game.Screen.Bottom + 70;
        pelaajan1PisteetOtsikko.TextColor = Color.Blue;
        // Binding makes the label follow the meter's value as it changes.
        pelaajan1PisteetOtsikko.BindTo(pelaajan1Pisteet);

        pelaajan1Voitot.X = Game.Screen.Left + 140;
        pelaajan1Voitot.Y = Game.Screen.Bottom + 40;


        Add(pelaajan1PisteetOtsikko);
        Add(pelaajan1Voitot);


        pelaajan2Pisteet = new IntMeter(0);

        Label pelaajan2PisteetOtsikko = new Label(200, 30);
        pelaajan2PisteetOtsikko.Title = "Pelaaja 2 pisteet";
        pelaajan2PisteetOtsikko.HorizontalAlignment = HorizontalAlignment.Right;

        Label pelaajan2Voitot = new Label(200, 30, pelaaja2.Pisteet.ToString());
        pelaajan2Voitot.Title = "Pelaaja 2 voitot";
        pelaajan2Voitot.HorizontalAlignment = HorizontalAlignment.Right;






        pelaajan2PisteetOtsikko.X = Game.Screen.Right - 140;
        pelaajan2PisteetOtsikko.Y = Game.Screen.Bottom + 70;
        pelaajan2PisteetOtsikko.TextColor = Color.Red;
        pelaajan2PisteetOtsikko.BindTo(pelaajan2Pisteet);

        pelaajan2Voitot.X = Game.Screen.Right - 140;
        pelaajan2Voitot.Y = Game.Screen.Bottom + 40;

        Add(pelaajan2PisteetOtsikko);
        Add(pelaajan2Voitot);

        korttejaLoydetty = new IntMeter(0);
        // PariLoytyi adds 2 per pair, so the meter reaches this limit exactly when the last pair
        // is found.
        korttejaLoydetty.MaxValue = montakoKorttia;
        korttejaLoydetty.UpperLimit += KaikkiLoydetty;
    }

    /// <summary>
    /// Jatkaa pelin käyntiin
    /// </summary>
    public void PeliKayntiin()
    {
        // Every game starts with no flipped cards, the highlight on the top-left cell and player 1
        // in turn.
        kaannetyt = new List<Kortti>();
        korostettuKortti = new Paikka(0, 0);
        KorostaKortti(new Paikka(0,0)); // Korostetaan aluksi se kortti, jossa nyt ollaan
        MessageDisplay.Font = Font.DefaultSmall;
        vuorossaOlevaPelaaja = pelaaja1;
        vuoronaytto.Text = "Pelaaja 1";
        MessageDisplay.Add("Pelaaja 1 aloittaa pelin!");
    }

    /// <summary>
    /// Kun kaikki korttiparit on löydetty
    /// </summary>
    public void KaikkiLoydetty()
    {
        Mouse.IsCursorVisible = true;
        string voittaja;
        // Compares the two pair-count meters. Only a strict win adds to the winner's Pisteet, and
        // a tie adds to neither.
        if (pelaajan1Pisteet > pelaajan2Pisteet)
        {
            voittaja = "Pelaaja 1 voitti! ";
            pelaaja1.Pisteet++;
        }
        else if (pelaajan2Pisteet > pelaajan1Pisteet)
        {
            voittaja = "Pelaaja 2 voitti! ";
            pelaaja2.Pisteet++;
        }
        else
        {
            voittaja = "Tasapeli! ";
        }

        MessageWindow peliOhi = new MessageWindow("Peli päättyi\n" + voittaja);
        
        // Closing the window starts another round with the same set and card count.
        peliOhi.Closed += delegate { AloitaUusiPeli(); };

        Add(peliOhi);

    }
    
    public void OKPainettu()
    {
        AloitaUusiPeli();
    }

    /// <summary>
    /// Lisää näytön, joka näyttää kumman pelaajan vuoro on
    /// </summary>
    public void LisaaVuoronaytto()
    {
        Label vuorossaNytOnnlabel = new Label("Vuorossa nyt");
        
        vuorossaNytOnnlabel.X = 0;
        vuorossaNytOnnlabel.Y = Game.Screen.Bottom + 70;
        
        vuoronaytto = new Label();
        
        vuoronaytto.X = 0;
        vuoronaytto.Y = vuorossaNytOnnlabel.Y - 30;
        
        // These values replace the first placement above. The label ends at x -40 and the player
        // name beside it at x 60, both 20 units above the screen bottom.
        vuorossaNytOnnlabel.X = -40;
        vuorossaNytOnnlabel.Y = Game.Screen.Bottom + 20;

        vuoronaytto.X = 60;
        vuoronaytto.Y = vuorossaNytOnnlabel.Y;
        
        vuoronaytto.Font = Font.DefaultSmall;
        vuorossaNytOnnlabel.Font = Font.DefaultSmall;
        
        Add(vuorossaNytOnnlabel);
        Add(vuoronaytto);


    }

    /// <summary>
    /// Lisätään korostus, jolla voidaan osoittaa pelaajan valitsema kortti
    /// </summary>
    private void LisaaHighLighter()
    {
       
        highlighter = new GameObject(kortinLeveys , kortinKorkeus); //Nyt highlighter koko kortin kokoinen, voi siis muuttaa tarpeen vaatiessa
        highlighter.Image = highlight1Kuva;
        // Added on layer 1 so it draws above the cards.
        Add(highlighter, 1);
    }

    /// <summary>
    /// Lataa kaikki kuvatiedostot valitusta kortin sarjasta
    /// </summary>
    /// <returns>Montako kuvaa on kuvasarjassa</returns>
    private int LataaKuvat()
    {
        // Every file in the Content folder of the set counts as one image.
        string[] tiedostot = Directory.GetFiles(Path.Combine("Content", korttisarja));

        return tiedostot.Length;
    }

    /// <summary>
    /// Lisää pelaajat listaan
    /// </summary>
    private void LisaaPelaajat(int montakoPelaajaa)
    {
        pelaaja1 = new Pelaaja("", 1, Color.Cyan);
        pelaaja2 = new Pelaaja("", 2, Color.MediumPurple);
    }

    /// <summary>
    /// Asettaa pelin ohjaimet päälle
    /// </summary>
    private void AsetaNappaimet()
    {
        Keyboard.Listen(Key.Left, ButtonState.Pressed, KortinValinta, null, Suunta.Vasen);
        Keyboard.Listen(Key.Right, ButtonState.Pressed, KortinValinta, null, Suunta.Oikea);
        Keyboard.Listen(Key.Up, ButtonState.Pressed, KortinValinta, null, Suunta.Ylos);
        Keyboard.Listen(Key.Down, ButtonState.Pressed, KortinValinta, null, Suunta.Alas);
        Keyboard.Listen(Key.Space, ButtonState.Pressed, KaannaKortti, null);
        TouchPanel.Listen(ButtonState.Pressed, KortinValinta, null);
        // During a game Escape returns to the menu instead of exiting.
        Keyboard.Listen(Key.Escape, ButtonState.Pressed, Valikko, null);
    }

    /// <summary>
    /// Poistutaan pelistä
    /// </summary>
    private void Lopeta()
    {
        Exit();
    }

    /// <summary>
    /// Siirtää korostuksen annettuun kortin paikkaan
    /// </summary>
    /// <param name="korostettavaKortti">Korostettavan kortin paikka</param>
    private void KorostaKortti(Paikka korostettavaKortti)
    {
        // The target is normalised first, so callers may pass out-of-range or empty cells.
        korostettavaKortti = TarkistaKortinNro(korostettavaKortti);
        highlighter.Position = new Vector(KortinX(korostettavaKortti.Sarake), KortinY(korostettavaKortti.Rivi));

        // Remembered for the next arrow move and for KaannaKortti.
        korostettuKortti = korostettavaKortti;
        
        liikkumisAani.Play();
    }

    private Paikka TarkistaKortinNro(Paikka paikka)
    {
        // An index past an edge wraps to the opposite edge. For example, column 4 becomes 0 and
        // column -1 becomes montakoSaraketta - 1.
        if (paikka.Rivi >= montakoRivia) paikka.Rivi = 0;
        if (paikka.Sarake >= montakoSaraketta) paikka.Sarake = 0;
        if (paikka.Rivi < 0) paikka.Rivi = montakoRivia - 1;
        if (paikka.Sarake < 0) paikka.Sarake = montakoSaraketta - 1;

        // Only the last row can hold null cells, but a wrapped or plain move can still land on
        // one.
        if (kortit[paikka.Rivi, paikka.Sarake] == null)
            paikka = TultiinNullViitteeseen(paikka);

        return paikka;
    }

    private Paikka TultiinNullViitteeseen(Paikka kortinPaikka)
    {
        // Each case picks a filled cell for the direction of travel. With 10 cards in 4 columns
        // and 3 rows, moving left into the empty end of row 2 jumps to column 10 % 4 - 1 = 1, and
        // moving right jumps to column 0. Moving up, which wrapped from row 0 to the short last
        // row, goes to row 3 - 2 = 1, and moving down falls through to row 0.
        if (mihinSuuntaanMenossa == Muistipeli.Suunta.Vasen) return new Paikka(kortinPaikka.Rivi, montakoKorttia % montakoSaraketta - 1);
        if (mihinSuuntaanMenossa == Muistipeli.Suunta.Oikea) return new Paikka(kortinPaikka.Rivi, 0);
        if (mihinSuuntaanMenossa == Muistipeli.Suunta.Ylos) return new Paikka(montakoRivia - 2, kortinPaikka.Sarake);
        return new Paikka(0, kortinPaikka.Sarake);
    }

    
    private void KortinValinta(Jypeli.WP7.Touch kosketus)
    {
        // Card centres are 70 apart and cards are 50 wide, so at most one card contains the touch.
        // That card is highlighted and then flipped, as if Space were pressed.
        for (int i = 0; i < kortit.GetLength(0); ++i)
        {
            for (int j = 0; j < kortit.GetLength(1); ++j)
            {
                if (kortit[i, j] == null) continue;

                if (kosketus.PositionOnWorld.X < kortit[i, j].Right && kosketus.PositionOnWorld.X > kortit[i, j].Left &&
                    kosketus.PositionOnWorld.Y < kortit[i, j].Top && kosketus.PositionOnWorld.Y > kortit[i, j].Bottom)
                {
                    KorostaKortti(kortit[i, j].Paikka);
                    KaannaKortti();
                }

            }
        }

    }

    /// <summary>
    /// Suuntanäppäimillä highlighteria liikutellaan ympäri pelilautaa
    /// </summary>
    /// <param name="suunta">Suunta, mihin kortia yrittää liikuttaa</param>
    private void KortinValinta(Suunta suunta)
    {
        // Stored before moving so TultiinNullViitteeseen knows which way to resolve an empty cell.
        mihinSuuntaanMenossa = suunta;
        if (mihinSuuntaanMenossa == Muistipeli.Suunta.Vasen)
            KorostaKortti(new Paikka(korostettuKortti.Rivi, korostettuKortti.Sarake - 1));
        if (mihinSuuntaanMenossa == Muistipeli.Suunta.Oikea)
            KorostaKortti(new Paikka(korostettuKortti.Rivi, korostettuKortti.Sarake + 1));
        if (mihinSuuntaanMenossa == Muistipeli.Suunta.Ylos)
            KorostaKortti(new Paikka(korostettuKortti.Rivi - 1, korostettuKortti.Sarake));
        if (mihinSuuntaanMenossa == Muistipeli.Suunta.Alas)
            KorostaKortti(new Paikka(korostettuKortti.Rivi + 1, korostettuKortti.Sarake));

    }

    /// <summary>
    /// Tarkistaa, voiko korttia kääntää
    /// </summary>
    /// <param name="kortti">Onko tämä kortti käännettävissä</param>
    /// <returns>Voiko korttia kääntää</returns>
    public bool VoikoKorttiaKaantaa(Kortti kortti)
    {
        // The moving check uses the given card, while the removed and already-flipped checks read
        // the highlighted cell. KaannaKortti passes that same cell.
        bool onkoListalla = kortti.OnkoLiikkeessa();
        bool jo = kortit[korostettuKortti.Rivi, korostettuKortti.Sarake].PoistettuPelista;
        // Flipping is refused when the highlighted card is the first card of the current attempt,
        // when it is already out of play, or while it is moving.
        if (kaannetyt.Count > 0 && kortit[korostettuKortti.Rivi, korostettuKortti.Sarake] == kaannetyt[0]) ;
        else if (!(jo || onkoListalla))
            return true;

        return false;
    }

    /// <summary>
    /// Kääntää kortin ympäri
    /// </summary>
    private void KaannaKortti()
    {
        if (VoikoKorttiaKaantaa(kortit[korostettuKortti.Rivi, korostettuKortti.Sarake]))
        {
            // Flips the card up and records it. The comparison below runs only once the second
            // card is in.
            kortit[korostettuKortti.Rivi, korostettuKortti.Sarake].Kaanna();

            kaannetyt.Add(kortit[korostettuKortti.Rivi, korostettuKortti.Sarake]);

            kortinKaantoAani.Play();

            if (kaannetyt.Count == 2)
            {
                // Cards match by Tunniste, which AnnaTunniste gives to exactly two cards.
                if (kaannetyt[0].Tunniste == kaannetyt[1].Tunniste)
                {
                    foreach (Kortti kortti in kaannetyt)
                    {
                        RajaytaKortti(kortti);
                        kortti.PoistettuPelista = true;
                    }
                    // On a match the same player keeps the turn, because VuoroVaihtuu is not
                    // called.
                    PariLoytyi();
                  
                }
                else
                {
                    // Arrow keys stay active during the wait, so the highlight can still move.
                    Keyboard.Disable(Key.Space); // Disable space key, so that keypresses during sleep won't do anything
                    piilotusAjastin.Start(1); // Aloitetaan ajastin, jonka jälkeen piilotetaan korttipari
                    TouchPanel.Disable(ButtonState.Pressed); // Disable touch controls, for given timeout
                }
            }


        }
    }

    /// <summary>
    /// Piilottaa ennalta käännetyt kaksi korttia, jotka eivät olleet pari. Poistaa kortit kääntolistalta
    /// </summary>
    private void PiilotaKaannetyt()
    {
        // Kaanna is called again on the cards that were turned up, to turn them back.
        foreach (var kaannetty in kaannetyt)
        {
            kaannetty.Kaanna();
        }
        kaannetyt.Clear();

        Keyboard.Enable(Key.Space); // Pelaajalla taas vuoro, nyt voi painaa välilyöntiä
        TouchPanel.Enable(ButtonState.Pressed);  // Touch controlsit taas päälle
        // Only a mismatch passes the turn.
        VuoroVaihtuu();
    }

    /// <summary>
    /// Korttipari löytyi. Vuorossa olevan pelaajan pisteet nousevat yhdellä
    /// </summary>
    public void PariLoytyi()
    {
        pariLoytyiAani.Play();
        // Emptied so the next attempt starts fresh. The matched cards stay marked by
        // PoistettuPelista.
        kaannetyt.Clear();
        if (vuorossaOlevaPelaaja.Equals(pelaaja1))
            pelaajan1Pisteet.Value++;
        else if (vuorossaOlevaPelaaja.Equals(pelaaja2))
            pelaajan2Pisteet.Value++;

        // Counts cards, not pairs, to match the montakoKorttia limit.
        korttejaLoydetty.Value += 2;

    }

    /// <summary>
    /// Rajahtaa kortti poistettaessa pelista
    /// </summary>
    /// <param name="kortti">Kortti, joka poistetaan pelista</param>
    public void RajaytaKortti(Kortti kortti)
    {
        Image kortinKuva = kortti.KuvaPuoliTekstuuri;
        // Ten particles of the card's face image burst from the card's position, with speed 1 to
        // 300 and a lifetime of 0.3 to 1.5 seconds.
        ExplosionSystem kortinRajahdys = new ExplosionSystem(kortinKuva, 10);
        kortinRajahdys.MinLifetime = 0.3;
        kortinRajahdys.MaxLifetime = 1.5;
        kortinRajahdys.MinVelocity = 1;
        kortinRajahdys.MaxVelocity = 300;
        kortinRajahdys.MinScale = 6;
        kortinRajahdys.MaxScale = 30;
        Add(kortinRajahdys);
        kortinRajahdys.AddEffect(kortti.Position, 10);
    }
    /// <summary>
    /// Vaihdetaan pelaajien vuoro samalla pelaajan väriä vaihtaen
    /// </summary>
    public void VuoroVaihtuu()
    {
        vuoroVaihtuuAani.Play();
        // Switches between the two players, swapping the highlight image, the turn label and the
        // effect image to the new player's.
        if (vuorossaOlevaPelaaja.Equals(pelaaja1))
        {
            vuorossaOlevaPelaaja = pelaaja2;
            highlighter.Image = hightlight2Kuva;
            vuoronaytto.Text = "Pelaaja 2";
            VuoronVaihtumisEfekti("pelaaja2");
        }

        else if (vuorossaOlevaPelaaja.Equals(pelaaja2))
        {
            vuorossaOlevaPelaaja = pelaaja1;
            highlighter.Image = highlight1Kuva;
            vuoronaytto.Text = "Pelaaja 1";
            VuoronVaihtumisEfekti("pelaaja1");
        }
    }


    public void VuoronVaihtumisEfekti(string kuvanNimi)
    {
        //Kuva tekstilaatikon ohi
        ExplosionSystem kuva = new ExplosionSystem(Game.LoadImage(kuvanNimi), 1);
        // Shows one motionless particle of the named image at the centre for one second.
        Add(kuva);

        kuva.MinAcceleration = 0;
        kuva.MaxAcceleration = 0;
        kuva.MinLifetime = 1;
        kuva.MaxLifetime = 1;
        kuva.MinVelocity = 0;
        kuva.MaxVelocity = 0;
        kuva.MinRotationSpeed = 0;
        kuva.MaxRotationSpeed = 0;
        kuva.MinRotation = 0;
        kuva.MaxRotation = 0;
        kuva.AddEffect(0, 0, 1);
    }

    /// <summary>
    /// Laittaa kortit ruudulle taulukkoon järjestetyssä muodossa
    /// </summary>
    private void KortitRuudulle()
    {
        // lkm counts dealt cards. The grid fills row by row from the top-left, and once lkm
        // reaches montakoKorttia every remaining cell is set to null.
        int lkm = 0;
        for (int i = 0; i < kortit.GetLength(0); ++i)
            for (int j = 0; j < kortit.GetLength(1); ++j)
            {
                if (montakoKorttia == lkm)
                {
                    kortit[i, j] = null;
                }
                else
                {
                    kortit[i, j] = TeeKortti();

                    // The card keeps its own cell so that touch selection can move the highlight
                    // to it.
                    kortit[i, j].Paikka = new Paikka(i, j);

                    // The face image is loaded from the set folder by the card's identifier, so
                    // the set needs images named 0 up to the pair count minus one.
                    kortit[i, j].KuvaPuoliTekstuuri = new Image(Content.Load<Texture2D>(korttisarja + "\\" + kortit[i, j].Tunniste.ToString()));
                    Add(kortit[i, j]);
                    kortit[i, j].X = KortinX(j);
                    kortit[i, j].Y = KortinY(i);

                    lkm++;
                }
            }
    }

    /// <summary>
    /// Palauttaa kortin x-akselilla sijainnin tiettynä sarakkeena
    /// </summary>
    /// <param name="sarake">Kortin paikka sarakkeena</param>
    /// <returns>Kortin x-akselin sijainti pikseleinä</returns>
    public double KortinX(int sarake)
    {
        // Gives the centre of column j. With 4 columns, -(4 * 70) / 2 + 70j + 40 gives -100, -30,
        // 40 and 110.
        return -(montakoSaraketta * (kortinLeveys + korttienVali)) / 2 + sarake * (kortinLeveys + korttienVali) + korttienVali * 2;
    }

    /// <summary>
    /// Palauttaa kortin y-akselilla sijainnin tiettynä rivinä
    /// </summary>
    /// <param name="rivi">Kortin paikka rivinä</param>
    /// <returns>Kortin y-akselin sijainti pikseleinä</returns>
    public double KortinY(int rivi)
    {
        // Gives the centre of row i, top row first. With 3 rows, 135 - 90i - 40 gives 95, 5 and
        // -85.
        return (montakoRivia * (kortinKorkeus + korttienVali) / 2) - rivi * (kortinKorkeus + korttienVali) - korttienVali * 2;
    }

    /// <summary>
    /// Tee uusi kortti setteneillä arvoilla
    /// </summary>
    /// <returns>Uusi kortti valituilla arvoilla</returns>
    public Kortti TeeKortti()
    {
        int tunniste = AnnaTunniste();
        // Every new card gets the shared back texture and the next identifier.
        return new Kortti(kortinLeveys, kortinKorkeus, false, takaTekstuuri, tunniste);
    }

    /// <summary>
    /// Antaa tunnisteen kortille
    /// </summary>
    /// <returns>Tunniste kortille</returns>
    private int AnnaTunniste()
    {
        int indeksi;
        while (true)
        {
            // Draws random identifiers until it finds one used fewer than twice. KortitRuudulle
            // calls this exactly montakoKorttia = 2 * Length times, so every identifier ends on
            // exactly two cards and a free one always remains. Later calls take more draws as
            // identifiers fill up.
            indeksi = RandomGen.NextInt(0, montakoKutakinKorttitunnusta.Length);
            if (montakoKutakinKorttitunnusta[indeksi] < 2) // Jokaisesta korttitunnuksesta enintään kaksi tarvitaan luomaan yksi 
            // korttipari
            {
                montakoKutakinKorttitunnusta[indeksi]++;
                break;
            }

        }
        return indeksi;
    }
}
}
