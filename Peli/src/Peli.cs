/*
 * Runs a two-player space shooter on the Jypeli engine from a single game class. Begin calls
 * AloitaPeli, which clears the game, resets the upgrade values, builds the field, binds the keys
 * and adds the score labels. Both ships share the same key and collision handlers, which tell them
 * apart by their Tag strings. The collision code also reads single characters of tags to find the
 * owner of a shot, how many hits an asteroid has left, and whether an object is a pickup. A 0.1
 * second timer wraps the ships across the edges and drops exhaust dots, and the health meters call
 * Voitto at zero, which scores a point and starts a respawn timer.
 */
using System;
using Jypeli;
using Jypeli.Controls;
using Jypeli.Assets;
using Jypeli.Widgets;


public class Peli : PhysicsGame
{

    /// <summary>
    /// Inset used when wrapping: an object that passes one edge bar is placed this far inside the
    /// opposite bar, so it does not touch that bar again at once.
    /// </summary>
    int siirtymaLaidassa = 80;
    /// <summary>
    /// Distance beyond half the screen size at which the four edge bars sit, so objects leave the
    /// view before they wrap.
    /// </summary>
    int reunanetaisyysruudusta = 100;
    /// <summary>
    /// Seconds after launch at which a special that has hit nothing is blown up by its SingleShot
    /// timer.
    /// </summary>
    readonly double specialLifeTime=1.5;
    /// <summary>
    /// These two flags are true while that player's special is in flight. While a flag is set,
    /// LataaSpecial and LaukaiseSpecial do nothing for that player, and only Rajaytap1Special or
    /// Rajaytap2Special clears it.
    /// </summary>
    bool p1specialkentalla = false;
    bool p2specialkentalla = false;
    readonly int specialNopeus=500;
    /// <summary>
    /// Amount added to the special meter on every frame the charge key is held. A pickup adds 0.5
    /// and NollaaMuuttujat restores 0.5.
    /// </summary>
    double p1special_reload_speed=0.5;
    double p2special_reload_speed=0.5;
    /// <summary>
    /// Angular velocity given while a turn key is held. A pickup adds 1.
    /// </summary>
    int p1kaanto_nopeus = 2;
    int p2kaanto_nopeus = 2;
    /// <summary>
    /// Force pushed on each frame while the throttle key is held. NollaaMuuttujat sets it to 1000
    /// at every start, and a pickup adds 1000.
    /// </summary>
    int alus1nopeus = 2000;
    int alus2nopeus = 2000;
    Image galaksinKuva= Game.LoadImage("galaksi");
    Image asteroidinKuva=Game.LoadImage("asteroidi");
    Image[] lisaAseenKuvat=Game.LoadImages("lisaase1", "lisaase2", "lisaase3", "lisaase4");
    Image[] alus1IdleKuvat = Game.LoadImages("alus12", "alus121", "alus122");
    Image[] alus1KaasuKuvat = Game.LoadImages("alus12","alus12_kaasuttaa");
    Image[] alus2IdleKuvat = Game.LoadImages("alus22", "alus221", "alus222");
    Image[] alus2KaasuKuvat = Game.LoadImages("alus22", "alus22_kaasuttaa");
    Image[] perusAseKuvat = Game.LoadImages("plasma", "plasma2");
    Image[] specialKuvat = Game.LoadImages("special2", "special22", "special23");

    /// <summary>
    /// Seconds between Paivitys calls, and so also between exhaust dots from a thrusting ship.
    /// </summary>
    double updateInterval=0.1;
    bool alus1_kaasuttaa=false;
    bool alus2_kaasuttaa = false;

    /// <summary>
    /// When false, TeeAsteroidi never creates pickups, so small pieces make nothing.
    /// </summary>
    bool lisaaseita=true;


    int perusAmmusKoko = 4;
    /// <summary>
    /// Full health for each ship. It also caps the score meters, and half of it (5) is the pickup
    /// heal.
    /// </summary>
    int AlustenHealth = 10;
    /// <summary>
    /// LinearDamping for both ships, so a ship slowly loses speed without thrust.
    /// </summary>
    double alustenIlmanvastus = 0.999;

    /// <summary>
    /// The ship objects outlive deaths: TuhoaAlus removes them and ReSpawnp1/ReSpawnp2 add the same
    /// instances back, so the key listeners bound to them keep working.
    /// </summary>
    PhysicsObject alus1;
    PhysicsObject alus2;
    /// <summary>
    /// Edge bars. Paivitys, ReunaanOsuu and AsteroidiOsuu read their X and Y to wrap objects to the
    /// opposite side.
    /// </summary>
    PhysicsObject vasenReuna;
    PhysicsObject oikeaReuna;
    PhysicsObject alaReuna;
    PhysicsObject ylaReuna;

    IntMeter p1Pisteet;
    IntMeter p2Pisteet;
    /// <summary>
    /// Special charge meters, capped at 100. The value at launch sets the size of the projectile.
    /// </summary>
    DoubleMeter p1specialTeho;
    DoubleMeter p2specialTeho;
    DoubleMeter p1healthmittari;
    DoubleMeter p2healthmittari;

    /// <summary>
    /// Number of debris pieces spawned by TuhoaAlus.
    /// </summary>
    int partikkelit=50;
    /// <summary>
    /// Seconds from a ship's destruction until its respawn timer fires.
    /// </summary>
    int respawntimer=3;

    Color p1Color = Color.Red;
    Color p2Color = Color.Blue;

    /// <summary>
    /// Thrust and idle animations for each ship, swapped onto the ship by Kaasua and Eikaasua.
    /// </summary>
    Animation alus1_kaasu_tekst;
    Animation alus2_kaasu_tekst;

    Animation alus1_idle_tekst;
    Animation alus2_idle_tekst;

    /// <summary>
    /// Screen size read in LuoKentta. TeeReunat uses it to place and size the edge bars.
    /// </summary>
    double resolutionX;
    double resolutionY;



    Timer UpdateTimer;
    Timer reSpawnTimer1;
    Timer reSpawnTimer2;


    public override void Begin()
    {
        AloitaPeli();
        
    }
    /// <summary>
    /// Also bound to F2 as a restart. ClearAll runs first so a new field is built from scratch.
    /// AsetaOhjaimet must run after LuoKentta, because its listeners take the alus1 and alus2
    /// objects that TeeAlukset has just created.
    /// </summary>
    private void AloitaPeli()
    {
        ClearAll();
        NollaaMuuttujat();
        LuoKentta();
        AsetaOhjaimet();
        LisaaLaskurit();
        
    }

    /// <summary>
    /// Resets the per-player upgrade values and the thrust and special flags, so a restart drops
    /// any pickup bonuses.
    /// </summary>
    private void NollaaMuuttujat()
    {
        p1special_reload_speed = 0.5;
        p2special_reload_speed = 0.5;
        p1kaanto_nopeus = 2;
        p2kaanto_nopeus = 2;
        alus1nopeus = 1000;
        alus2nopeus = 1000;
        alus1_kaasuttaa = false;
        alus2_kaasuttaa = false;
        p1specialkentalla = false;
        p2specialkentalla = false;

    }
    /// <summary>
    /// The order matters: the resolution is read before TeeReunat uses it, the respawn timers exist
    /// before any health meter can call Voitto, and the ships exist before UpDate and TeeSpecial
    /// use them. The edge bars are added before Paivitys first runs, one timer interval later.
    /// </summary>
    private void LuoKentta()
    {
        resolutionX = Game.Screen.Width;
        resolutionY = Game.Screen.Height;
        // The respawn timers are created here but not started. Voitto starts one for a single
        // timeout.
        reSpawnTimer1 = new Timer();
        reSpawnTimer1.Interval = respawntimer;
        reSpawnTimer1.Timeout += ReSpawnp1;
        reSpawnTimer2 = new Timer();
        reSpawnTimer2.Interval = respawntimer;
        reSpawnTimer2.Timeout += ReSpawnp2;
        
        TeeGalaksi();
        // Five asteroids at the centre with maxkoko 200. Their size lies between 100 and 200, so
        // every one takes the asteroid branch.
        TeeAsteroidi(0, 0, 5, 200);


        TeeAlukset(true, true);

        UpDate();

        TeeSpecial();
        TeeHealth();
        TeeAseidenKuvat();

        // Star background plus Camera.ZoomToLevel to frame the level.
        Level.Background.CreateStars(3000);

        TeeReunat();

        Camera.ZoomToLevel();
        MessageDisplay.X = 0;
        MessageDisplay.TextColor = Color.White;



    }
    /// <summary>
    /// Decorative 700×700 galaxy that rotates slowly. It ignores collisions, physics, gravity and
    /// explosions, and AmmusOsuu skips its tag.
    /// </summary>
    private void TeeGalaksi() {
        PhysicsObject galaksi = new PhysicsObject(700, 700);
        galaksi.Image = galaksinKuva;
        galaksi.IgnoresExplosions = true;
        galaksi.IgnoresCollisionResponse = true;
        galaksi.IgnoresPhysicsLogics = true;
        galaksi.IgnoresGravity = true;
        galaksi.Tag = "galaksi";
        galaksi.AngularVelocity = -0.1;
        // Layer -1 draws it behind the default layer.
        Add(galaksi, -1);
    }
    /// <summary>
    /// Spawns up to lukumaara objects at (x, y), each pushed in a random direction with an impulse
    /// of up to 20 times its size. The size picks the branch: above 30 it is an asteroid, above 20
    /// it is a pickup when lisaaseita is set, and otherwise nothing is made. For example, an
    /// asteroid 50 wide that breaks calls this with maxkoko 25, so sizes fall between 12.5 and 25
    /// and give only pickups or nothing.
    /// </summary>
    private void TeeAsteroidi(double x, double y, int lukumaara, double maxkoko) {

        for (int i = 0; i < lukumaara; i++)
        {
            double rad = RandomGen.NextDouble(maxkoko / 2, maxkoko);

            if(rad > 30)
            {
                PhysicsObject asteroidi = new PhysicsObject(rad, rad);
                asteroidi.Shape = Shape.Circle;
                asteroidi.Image = asteroidinKuva;
                // Mass grows with size, so larger asteroids push ships around less.
                asteroidi.Mass = rad * 5;
                asteroidi.IgnoresExplosions = false;
                asteroidi.IgnoresCollisionResponse = false;
                asteroidi.IgnoresPhysicsLogics = false;
                asteroidi.IgnoresGravity = false;
                Vector asteroidinNopeus = Vector.FromLengthAndAngle(RandomGen.NextDouble(0, rad * 20), RandomGen.NextAngle());
                asteroidi.X = x;
                asteroidi.Y = y;

                asteroidi.Hit(asteroidinNopeus);
                // The tag carries state that the handlers read by index. Index 9 is the remaining
                // hit count, which AmmusOsuu lowers. Index 1, 's', marks an asteroid for AmmusOsuu
                // and ReunaanOsuu. Index 8, 'i', makes AlusOsuu take 1 health per contact.
                asteroidi.Tag = "asteroidi9";
                asteroidi.AngularVelocity = RandomGen.NextDouble(-1, 1);

                // AsteroidiOsuu wraps asteroids at the edges, since ReunaanOsuu skips tags with
                // 's' at index 1.
                AddCollisionHandler(asteroidi, AsteroidiOsuu);
                Add(asteroidi);
            }
            else if(lisaaseita && rad > 20)
            {
                // Pickup with an animation that changes frame once a second. It has no collision
                // handler of its own: AlusOsuu applies its effect and destroys it.
                PhysicsObject lisaAse = new PhysicsObject(rad, rad);
                lisaAse.Color = Color.White;
                lisaAse.Tag = "lisaase";
                lisaAse.Mass = rad;
                lisaAse.Image = lisaAseenKuvat[0];
                lisaAse.Animation = new Animation(lisaAseenKuvat);
                lisaAse.Animation.FPS = 1;
                lisaAse.Animation.Start();
                Vector lisaAnopeus = Vector.FromLengthAndAngle(RandomGen.NextDouble(0, rad * 20), RandomGen.NextAngle());
                lisaAse.Hit(lisaAnopeus);
                lisaAse.X = x;
                lisaAse.Y = y;
                lisaAse.AngularVelocity = RandomGen.NextDouble(-3, 3);
                Add(lisaAse);
            }


        }


    }
    /// <summary>
    /// Builds either ship or both. Ship 1 starts at the left side of the level, and ship 2 at the
    /// right side turned 180° so it faces ship 1. Each ship keeps an idle and a thrust animation
    /// that the throttle handlers swap.
    /// </summary>
    private void TeeAlukset(bool p1, bool p2)
    {
        if (p1)
        {
            alus1 = LuoAlus(1, Level.Left + 20, 0);
            alus1.Tag = "alus1";
            alus1.Image = alus1IdleKuvat[0];
            alus1.Color = p1Color;
            alus1_idle_tekst = new Animation(alus1IdleKuvat);
            alus1_idle_tekst.FPS = 1.5;
            alus1.Animation = alus1_idle_tekst;
            alus1.Animation.Start();
            alus1_kaasu_tekst = new Animation(alus1KaasuKuvat);
            alus1_kaasu_tekst.FPS = 10;

            alus1.LinearDamping=alustenIlmanvastus;
        }

        if (p2)
        {
            alus2 = LuoAlus(2, Level.Right - 20, 0);
            alus2.Tag = "alus2";
            alus2.Image = alus2IdleKuvat[0];
            alus2.Color = p2Color;

            alus2_idle_tekst = new Animation(alus2IdleKuvat);
            alus2_idle_tekst.FPS = 1.5;
            alus2.Animation = alus2_idle_tekst;
            alus2.Animation.Start();
            alus2_kaasu_tekst = new Animation(alus2KaasuKuvat);
            alus2_kaasu_tekst.FPS = 10;

            alus2.Angle = Angle.StraightAngle;
            alus2.LinearDamping = alustenIlmanvastus;
        }


    }


    /// <summary>
    /// Four thin static bars just off screen, each 500 longer than the screen width. For a
    /// 1920×1080 screen the left bar sits at X -1060 and the top bar at Y 640.
    /// IgnoresCollisionResponse lets objects pass through while the collision handler still runs.
    /// </summary>
    private void TeeReunat()
    {
        vasenReuna = PhysicsObject.CreateStaticObject(5, resolutionX+500);
        vasenReuna.IgnoresPhysicsLogics = true;
        vasenReuna.Color = Color.White;
        vasenReuna.X = -(resolutionX / 2)-reunanetaisyysruudusta;
        vasenReuna.Restitution = 1;
        vasenReuna.IsVisible = true;
        vasenReuna.Tag = "vasenreuna";
        vasenReuna.IgnoresCollisionResponse = true;

        AddCollisionHandler(vasenReuna, ReunaanOsuu);
        Add(vasenReuna);


        oikeaReuna = PhysicsObject.CreateStaticObject(5, resolutionX+500);
        oikeaReuna.IgnoresPhysicsLogics = true;
        oikeaReuna.Color = Color.White;
        oikeaReuna.X = resolutionX / 2 + reunanetaisyysruudusta;
        oikeaReuna.Restitution = 1;
        oikeaReuna.IsVisible = true;
        oikeaReuna.Tag = "oikeareuna";
        oikeaReuna.IgnoresCollisionResponse = true;

        AddCollisionHandler(oikeaReuna, ReunaanOsuu);
        Add(oikeaReuna);

        ylaReuna = PhysicsObject.CreateStaticObject(resolutionX+500, 5);
        ylaReuna.IgnoresPhysicsLogics = true;
        ylaReuna.Color = Color.White;
        ylaReuna.Y = resolutionY / 2 + reunanetaisyysruudusta;
        // The top and bottom bars use restitution 0, the side bars 1.
        ylaReuna.Restitution = 0;
        ylaReuna.IsVisible = true;
        ylaReuna.Tag = "ylareuna";
        ylaReuna.IgnoresCollisionResponse = true;

        AddCollisionHandler(ylaReuna, ReunaanOsuu);
        Add(ylaReuna);

        alaReuna = PhysicsObject.CreateStaticObject(resolutionX+500, 5);
        alaReuna.IgnoresPhysicsLogics = true;
        alaReuna.Color = Color.White;
        alaReuna.Y = -(resolutionY / 2)-reunanetaisyysruudusta;
        alaReuna.Restitution = 0;
        alaReuna.IsVisible = true;
        alaReuna.Tag = "alareuna";
        alaReuna.IgnoresCollisionResponse = true;

        AddCollisionHandler(alaReuna, ReunaanOsuu);
        Add(alaReuna);
       

        
    }

    /// <summary>
    /// Animated weapon icons in the top corners: the plain shot and the special for each player, on
    /// that player's side.
    /// </summary>
    private void TeeAseidenKuvat() {
        Widget perusAse1 = new Widget(40, 40);
        perusAse1.X = Game.Screen.Left + 50;
        perusAse1.Y = Game.Screen.Top - 50;
        perusAse1.Image = perusAseKuvat[0];
        perusAse1.Animation = new Animation(perusAseKuvat);
        perusAse1.Animation.FPS = 15;
        perusAse1.Animation.Start();
        Add(perusAse1);

        Widget perusAse2 = new Widget(40, 40);
        perusAse2.X = Game.Screen.Right - 50;
        perusAse2.Y = Game.Screen.Top - 50;
        perusAse2.Image = perusAseKuvat[0];
        perusAse2.Animation = new Animation(perusAseKuvat);
        perusAse2.Animation.FPS = 15;
        perusAse2.Animation.Start();
        Add(perusAse2);


        Widget special1 = new Widget(40, 40);
        special1.X = Game.Screen.Left + 100;
        special1.Y = Game.Screen.Top - 50;
        special1.Image = specialKuvat[0];
        special1.Animation = new Animation(specialKuvat);
        special1.Animation.FPS = 4;
        special1.Animation.Start();
        Add(special1);

        Widget special2 = new Widget(40, 40);
        special2.X = Game.Screen.Right - 100;
        special2.Y = Game.Screen.Top - 50;
        special2.Image = specialKuvat[0];
        special2.Animation = new Animation(specialKuvat);
        special2.Animation.FPS = 4;
        special2.Animation.Start();
        Add(special2);


    }
    
    /// <summary>
    /// Shared ship body: a 60×45 rectangle with mass 10 and full restitution. kumpi is not read
    /// here, and the callers set the tag, images and colour. AlusOsuu handles every collision of
    /// the ship.
    /// </summary>
    private PhysicsObject LuoAlus(int kumpi, double x, double y)
    {
        PhysicsObject alus = new PhysicsObject(60, 45);
        alus.Shape = Shape.Rectangle;
        alus.X = x;
        alus.Y = y;
        alus.Mass = 10;
        alus.Restitution = 1;
        alus.CanRotate = true;
        alus.IgnoresCollisionResponse = false;
        AddCollisionHandler(alus, AlusOsuu);
        Add(alus);
        return alus;
    }

    private void LisaaLaskurit()
    {
        // Score labels for player 1 on the left and player 2 on the right, in the players'
        // colours.
        p1Pisteet = LuoPisteLaskuri(Screen.Left + 75, Screen.Top - 250, p1Color);
        p2Pisteet = LuoPisteLaskuri(Screen.Right - 75, Screen.Top - 250, p2Color);

    }

    private IntMeter LuoPisteLaskuri(double x, double y, Color vari)
    {
        IntMeter pisteLaskuri = new IntMeter(0);
        // MaxValue stops the score at AlustenHealth (10).
        pisteLaskuri.MaxValue = AlustenHealth;

        Label pisteNaytto = new Label();
        pisteNaytto.BindTo(pisteLaskuri);
        pisteNaytto.X = x;
        pisteNaytto.Y = y;
        pisteNaytto.TextColor = vari;
        Add(pisteNaytto);
        return pisteLaskuri;
    }

    /// <summary>
    /// ButtonState.Down calls its handler on every frame the key is held, so turning, thrust and
    /// charging act continuously. Released undoes them. Pressed fires one shot per key press. The
    /// trailing 1 becomes the unused nopeus argument.
    /// </summary>
    private void AsetaOhjaimet()
    {

        Keyboard.Listen(Key.A, ButtonState.Down, KaannaVasen, "käännä alusta vasemmalle", alus1, 1);
        Keyboard.Listen(Key.A, ButtonState.Released, PysaytaPyoriminen, null, alus1, 1);
        Keyboard.Listen(Key.D, ButtonState.Down, KaannaOikea, "käännä alusta oikealle", alus1, 1);
        Keyboard.Listen(Key.D, ButtonState.Released, PysaytaPyoriminen, null, alus1, 1);

        Keyboard.Listen(Key.W, ButtonState.Down, Kaasua, "kaasu", alus1, 1);
        Keyboard.Listen(Key.W, ButtonState.Released, Eikaasua, null, alus1, 1);

        Keyboard.Listen(Key.Tab, ButtonState.Pressed, Ammu, null, alus1, 1);

        Keyboard.Listen(Key.Left, ButtonState.Down, KaannaVasen, "käännä alusta vasemmalle", alus2, 1);
        Keyboard.Listen(Key.Left, ButtonState.Released, PysaytaPyoriminen, null, alus2, 1);
        Keyboard.Listen(Key.Right, ButtonState.Down, KaannaOikea, "käännä alusta oikealle", alus2, 1);
        Keyboard.Listen(Key.Right, ButtonState.Released, PysaytaPyoriminen, null, alus2, 1);

        Keyboard.Listen(Key.Up, ButtonState.Down, Kaasua, "kaasu", alus2, 1);
        Keyboard.Listen(Key.Up, ButtonState.Released, Eikaasua, null, alus2, 1);

        Keyboard.Listen(Key.RightShift, ButtonState.Pressed, Ammu, null, alus2, 1);

        Keyboard.Listen(Key.F1, ButtonState.Pressed, ShowControlHelp, "Näytä ohjeet");
        Keyboard.Listen(Key.Escape, ButtonState.Pressed, Exit, "Poistu");
        // F2 runs AloitaPeli again, which clears everything and builds a new game.
        Keyboard.Listen(Key.F2, ButtonState.Pressed, AloitaPeli, "uusi peli");
    }

    /// <summary>
    /// A positive angular velocity turns counter-clockwise. The speed comes from the matching
    /// player's kaanto_nopeus, so turning upgrades apply right away.
    /// </summary>
    private void KaannaVasen(PhysicsObject alus, int nopeus)
    {
        if (alus.Tag.ToString() == "alus1")
        {
            alus.AngularVelocity = p1kaanto_nopeus;
        }
        else if (alus.Tag.ToString() == "alus2")
        {
            alus.AngularVelocity = p2kaanto_nopeus;
        }
    }

    private void KaannaOikea(PhysicsObject alus, int nopeus)
    {
        if (alus.Tag.ToString() == "alus1")
        {
            alus.AngularVelocity = -p1kaanto_nopeus;
        }
        else if (alus.Tag.ToString() == "alus2")
        {
            alus.AngularVelocity = -p2kaanto_nopeus;
        }
    }

    /// <summary>
    /// Called on release of either turn key. Angular velocity becomes zero, so turning stops the
    /// moment a key is let go.
    /// </summary>
    private void PysaytaPyoriminen(PhysicsObject alus, int nopeus)
    {
        alus.AngularVelocity = 0;
    }

    /// <summary>
    /// Runs on every frame the throttle is held. It pushes the ship along its heading with that
    /// player's force, then switches it to the thrust animation. The kaasuttaa flag makes Paivitys
    /// drop exhaust dots.
    /// </summary>
    private void Kaasua(PhysicsObject alus, int nopeus)
    {
        Angle suunta = alus.Angle;
        Vector kaasuttelu;
        if (alus.Tag.ToString()=="alus1") {
            kaasuttelu=Vector.FromLengthAndAngle(alus1nopeus, suunta);  
                  
        }
        else
        {
            kaasuttelu = Vector.FromLengthAndAngle(alus2nopeus, suunta);
        }
                
        alus.Push(kaasuttelu);
        alus.Animation.Resume();
        if (alus.Tag.ToString() == "alus1") {
            alus1_kaasuttaa = true;
            alus1.Animation = alus1_kaasu_tekst;
        }
        if (alus.Tag.ToString() == "alus2") {
            alus2_kaasuttaa = true;
            alus2.Animation = alus2_kaasu_tekst;
        }
    }

    /// <summary>
    /// Stops the current animation and puts back the idle one, and clears the flag so the exhaust
    /// dots end.
    /// </summary>
    private void Eikaasua(PhysicsObject alus, int nopeus)
    {
        alus.Animation.Stop();
        if (alus.Tag.ToString() == "alus1")
        {
            alus1_kaasuttaa = false;
            alus1.Animation = alus1_idle_tekst;
        }
        if (alus.Tag.ToString() == "alus2")
        {
            alus2_kaasuttaa = false;
            alus2.Animation = alus2_idle_tekst;
        }
    }

    /// <summary>
    /// A 4×4 shot fired from the ship's centre along its heading. It passes through objects while
    /// AmmusOsuu still handles its hits.
    /// </summary>
    private void Ammu(PhysicsObject alus, int nopeus)
    {
        PhysicsObject ammus = new PhysicsObject(perusAmmusKoko, perusAmmusKoko);
        ammus.Shape = Shape.Circle;
        ammus.Color = Color.YellowGreen;
        ammus.X = alus.X;
        ammus.Y = alus.Y;
        ammus.Mass = 5;
        ammus.IgnoresCollisionResponse = true;
        ammus.IgnoresExplosions = true;

        // The shot removes itself after 1.5 s.
        TimeSpan elama = new TimeSpan(0, 0, 0, 1, 500);
        ammus.MaximumLifetime = elama;
        // Owner plus kind, for example "alus1ammus". Index 4 ('1') names the owner and index 5
        // ('a' here, 's' for "alus1special") names the kind.
        ammus.Tag = alus.Tag + "ammus";
        AddCollisionHandler(ammus, AmmusOsuu);
        Add(ammus);

        Angle suunta = alus.Angle;
        Vector kimpoaminen = Vector.FromLengthAndAngle(2500, suunta);
        ammus.Hit(kimpoaminen);

    }

    /// <summary>
    /// Handles hits for both plain shots and specials. Index 4 of each tag is compared, so a shot
    /// skips its own ship and its owner's other shots: "alus1ammus" against "alus1" gives '1' and
    /// '1' and is skipped, while against "alus2" it hits. Targets with a different index 4, such as
    /// asteroids or pickups, also count as hits. The galaxy and exhaust dots are skipped by name.
    /// </summary>
    private void AmmusOsuu(PhysicsObject ammus, PhysicsObject kohde)
    {

        if (kohde.Tag.ToString() != "galaksi")
        {
        string ammuksenTag=ammus.Tag.ToString();
        string kohdeTag=kohde.Tag.ToString();
        if ((ammuksenTag[4]!=kohdeTag[4])&&kohde.Tag.ToString()!="ajopiste")
        {
            // A special blows up with its owner's handler, which also clears that player's
            // in-flight flag. A plain shot makes a 40 radius explosion.
            if(ammuksenTag[5]=='s')
                {
                    if(ammuksenTag[4]=='2')
                    {
                        Rajaytap2Special(ammus);
                    }
                    else if(ammuksenTag[4]=='1')
                    {
                        Rajaytap1Special(ammus);
                    }
                    
                    
                }
            else
            {
                Explosion rajahdys = new Explosion(40);
                rajahdys.Position = ammus.Position;
                Add(rajahdys);
            }

            // Index 1 is 's' for asteroid tags. The hit count at index 9 goes down by 1 for a
            // plain shot and by (int)(width/3) for a special. For example, a special 20 wide takes
            // 6, so "asteroidi9" becomes "asteroidi3".
            if (kohdeTag[1] == 's') 
                {
                    double maara = Char.GetNumericValue(kohdeTag[9]);
                    if(ammuksenTag[5]=='s')
                    {
                        maara = maara - (int)(ammus.Width / 3);
                    }
                    else
                    {
                        maara = maara - 1;
                    }
                        
                    if (maara <= 0)
                    {
                        // At zero or below the asteroid breaks into up to three pieces at its spot
                        // with half its width as maxkoko, then goes away.
                        TeeAsteroidi(kohde.X, kohde.Y, 3, kohde.Width / 2);
                        kohde.Destroy();
                    }
                    else
                    {
                       // Only the first character of the new count is kept, which is the single
                       // digit left at index 9.
                       string tagi= "asteroidi" + maara.ToString()[0];
                        kohde.Tag = tagi;
                    }
                }
                // Ship damage is (int)(width/3): 1 for a 4-wide plain shot, more for a large
                // special.
                if (kohde.Tag.ToString()=="alus2")
                {
                    p2healthmittari.Value = p2healthmittari.Value-(int)(ammus.Width / 3);
                }
                else if (kohde.Tag.ToString() == "alus1")
                {
                    p1healthmittari.Value = p1healthmittari.Value - (int)(ammus.Width / 3);
                }
                // The shot is removed after any hit that passes the owner check.
                ammus.Destroy();
            }

        }
    }

    /// <summary>
    /// Runs for every collision of either ship. Only asteroid tags are longer than 8 with 'i' at
    /// index 8 ("asteroidi9"), so each asteroid contact costs 1 health. Tags such as "alus2ammus"
    /// ('u') or "ylareuna" (length 8) are left alone.
    /// </summary>
    private void AlusOsuu(PhysicsObject alus, PhysicsObject kohde)
    {
        if(kohde.Tag.ToString().Length > 8 )
        {
            string kohdeTag = kohde.Tag.ToString();
            if(alus.Tag.ToString()=="alus2" && kohdeTag[8]=='i')
            {
                p2healthmittari.Value = p2healthmittari.Value-1;
            }
            else if (alus.Tag.ToString() == "alus1"  && kohdeTag[8] == 'i')
            {
                p1healthmittari.Value = p1healthmittari.Value-1;
            }
        }

        if (kohde.Tag.ToString() == "lisaase")
        {
            // NextInt(5) gives 0 to 4. Values 0 to 3 each raise one stat for the ship that touched
            // the pickup, 4 gives nothing, and the pickup is destroyed in every case.
            int rnd = RandomGen.NextInt(5);
            if (rnd == 0)
            {
                if(alus.Tag.ToString()=="alus1")
                {
                    p1special_reload_speed = p1special_reload_speed + 0.5;
                    MessageDisplay.TextColor = p1Color;
                    MessageDisplay.Add("Pelaaja 1 special latausnopeus +");
                }
                if (alus.Tag.ToString() == "alus2")
                {
                    p2special_reload_speed = p2special_reload_speed + 0.5;
                    MessageDisplay.TextColor = p2Color;
                    MessageDisplay.Add("Pelaaja 2 special latausnopeus +");
                }
            }
            if (rnd == 1)
            {
                if (alus.Tag.ToString() == "alus1")
                {
                    // The meter's MaxValue caps the heal at full health.
                    p1healthmittari.Value = p1healthmittari.Value+AlustenHealth/2;
                    MessageDisplay.TextColor = p1Color;
                    MessageDisplay.Add("Pelaaja 1 health +");
                }
                if (alus.Tag.ToString() == "alus2")
                {
                    p2healthmittari.Value = p2healthmittari.Value+AlustenHealth/2;
                    MessageDisplay.TextColor = p2Color;
                    MessageDisplay.Add("Pelaaja 2 health +");
                }
            }
            if (rnd == 2)
            {
                if (alus.Tag.ToString() == "alus1")
                {
                    alus1nopeus = alus1nopeus + 1000;
                    MessageDisplay.TextColor = p1Color;
                    MessageDisplay.Add("Pelaaja 1 nopeus +");
                }
                if (alus.Tag.ToString() == "alus2")
                {
                    alus2nopeus = alus2nopeus + 1000;
                    MessageDisplay.TextColor = p2Color;
                    MessageDisplay.Add("Pelaaja 2 nopeus +");
                }
            }
            if (rnd == 3)
            {
                if (alus.Tag.ToString() == "alus1")
                {
                    p1kaanto_nopeus++;
                    MessageDisplay.TextColor = p1Color;
                    MessageDisplay.Add("Pelaaja 1 kääntönopeus +");
                }
                if (alus.Tag.ToString() == "alus2")
                {
                    p2kaanto_nopeus++;
                    MessageDisplay.TextColor = p2Color;
                    MessageDisplay.Add("Pelaaja 2 kääntönopeus +");
                }
            }
            kohde.Destroy();
        }

    }
    /// <summary>
    /// Starts the repeating timer that calls Paivitys. AloitaPeli creates a new one on every start.
    /// </summary>
    private void UpDate() {
        UpdateTimer = new Timer();
        UpdateTimer.Interval = updateInterval;
        UpdateTimer.Timeout += Paivitys;
        UpdateTimer.Start();

    }
    /// <summary>
    /// Wraps a ship that is more than 50 past an edge bar, even when ReunaanOsuu did not move it.
    /// With a 1024-wide screen the left bar is at -612, so a ship at X -670 moves to 612 - 80 =
    /// 532. It then drops one exhaust dot per thrusting ship on each tick.
    /// </summary>
    private void Paivitys() {

        if (alus1.X < vasenReuna.X-50 ){
            alus1.X = oikeaReuna.X - siirtymaLaidassa;
        }
        if (alus2.X < vasenReuna.X-50)
        {
            alus2.X = oikeaReuna.X - siirtymaLaidassa;
        }
        if (alus1.X > oikeaReuna.X+50)
        {
            alus1.X = vasenReuna.X +siirtymaLaidassa;
        }
        if (alus2.X > oikeaReuna.X+50)
        {
            alus2.X = vasenReuna.X + siirtymaLaidassa;
        }

        if (alus1.Y >ylaReuna.Y + 50)
        {
            alus1.Y = alaReuna.Y + siirtymaLaidassa;
        }
        if (alus2.Y > ylaReuna.Y+50)
        {
            alus2.Y = alaReuna.Y + siirtymaLaidassa;
        }
        if (alus1.Y < alaReuna.Y-50)
        {
            alus1.Y = ylaReuna.Y - siirtymaLaidassa;
        }
        if (alus2.Y < alaReuna.Y-50)
        {
            alus2.Y = ylaReuna.Y - siirtymaLaidassa;
        }


        if (alus1_kaasuttaa) {
            PhysicsObject ajopiste = teeAjopiste(alus1);
            Add(ajopiste);
        }

        if (alus2_kaasuttaa)
        {
            PhysicsObject ajopiste = teeAjopiste(alus2);
            Add(ajopiste);
        }

        


    }

    

    /// <summary>
    /// Exhaust dot: a 2×2 yellow circle pushed backwards from the ship and removed after 2 s. Its
    /// "ajopiste" tag makes AmmusOsuu ignore it.
    /// </summary>
    private PhysicsObject teeAjopiste(PhysicsObject alus)
    {
        PhysicsObject ajopiste = new PhysicsObject(2, 2);
        ajopiste.Shape = Shape.Circle;
        ajopiste.Color = Color.Yellow;
        ajopiste.IgnoresCollisionResponse = true;
        ajopiste.Tag = "ajopiste";
        ajopiste.X = alus.X;
        ajopiste.Y = alus.Y;
        TimeSpan elamakaasu = new TimeSpan(0, 0, 0, 2, 0);
        ajopiste.MaximumLifetime = elamakaasu;
        Angle suunta = alus.Angle+Angle.StraightAngle;
        Vector kimpoaminen = Vector.FromLengthAndAngle(50, suunta);
        ajopiste.Hit(kimpoaminen);

        return ajopiste;
    }

    /// <summary>
    /// Moves an object that touched an edge bar to just inside the opposite bar. Asteroid tags ('s'
    /// at index 1) are skipped, because AsteroidiOsuu wraps them by their own width instead of
    /// siirtymaLaidassa.
    /// </summary>
    private void ReunaanOsuu(PhysicsObject reuna, PhysicsObject osuja)
    {
        string osujanTag = osuja.Tag.ToString();
        if (osujanTag[1]!='s')
        {
            if (reuna.Tag.ToString() == "ylareuna")
            {
                osuja.Y = alaReuna.Y + siirtymaLaidassa;
            }
            if (reuna.Tag.ToString() == "alareuna")
            {
                osuja.Y = ylaReuna.Y - siirtymaLaidassa;
            }
            if (reuna.Tag.ToString() == "vasenreuna")
            {
                osuja.X = oikeaReuna.X - siirtymaLaidassa;
            }
            if (reuna.Tag.ToString() == "oikeareuna")
            {
                osuja.X = vasenReuna.X + siirtymaLaidassa;
            }
        }

    }

    /// <summary>
    /// Health bars for both players. A meter reaching its MinValue 0 raises LowerLimit, which calls
    /// Voitto.
    /// </summary>
    private void TeeHealth()
    {
        BarGauge p1Health = new BarGauge(40,100);
        p1healthmittari = new DoubleMeter(AlustenHealth);
        p1healthmittari.MaxValue = AlustenHealth;
        p1healthmittari.MinValue = 0;
        p1healthmittari.LowerLimit += Voitto;
        p1Health.BindTo(p1healthmittari);
        p1Health.BarColor = p1Color;
        p1Health.X = Game.Screen.Left + 50;
        p1Health.Y = Game.Screen.Top - 150;
        Add(p1Health);

        BarGauge p2Healt = new BarGauge(40, 100);
        p2healthmittari = new DoubleMeter(AlustenHealth);
        p2healthmittari.MaxValue = AlustenHealth;
        p2healthmittari.MinValue = 0;
        p2healthmittari.LowerLimit += Voitto;
        p2Healt.BindTo(p2healthmittari);
        p2Healt.BarColor = p2Color;
        p2Healt.X = Game.Screen.Right - 50;
        p2Healt.Y = Game.Screen.Top - 150;
        Add(p2Healt);

    }

    private void TeeSpecial()
    {
        LisaaSpecialOhjaimet();
        LisaaSpecialMittarit();

    }

    /// <summary>
    /// Holding the charge key fills the meter on each frame, and releasing it launches the special.
    /// </summary>
    private void LisaaSpecialOhjaimet()
    {
        Keyboard.Listen(Key.LeftShift, ButtonState.Down, LataaSpecial, "Special lataus", alus1, 1);
        Keyboard.Listen(Key.LeftShift, ButtonState.Released, LaukaiseSpecial, "laukaise special", alus1, 1);
        Keyboard.Listen(Key.RightControl, ButtonState.Down, LataaSpecial, "Special lataus", alus2, 1);
        Keyboard.Listen(Key.RightControl, ButtonState.Released, LaukaiseSpecial, "laukaise special", alus2, 1);
    }

    private void LisaaSpecialMittarit()
    {
        // The meters start at 5 (perusAmmusKoko + 1) and cap at 100.
        p1specialTeho = new DoubleMeter(perusAmmusKoko+1);
        p1specialTeho.MaxValue = 100;
        p2specialTeho = new DoubleMeter(perusAmmusKoko+1);
        p2specialTeho.MaxValue = 100;

        

        BarGauge special1 = new BarGauge(40, 100);
        special1.BarColor = p1Color;
        special1.BindTo(p1specialTeho);
        special1.X = Game.Screen.Left + 100;
        special1.Y = Game.Screen.Top - 150;
        Add(special1);


        BarGauge special2 = new BarGauge(40, 100);
        special2.BarColor = p2Color;
        special2.BindTo(p2specialTeho);
        special2.X = Game.Screen.Right - 100;
        special2.Y = Game.Screen.Top - 150;
        Add(special2);

    }

    /// <summary>
    /// Adds that player's reload speed on each frame held, unless their special is in flight. At
    /// 0.5 per frame, going from 5 to 100 takes 190 frames.
    /// </summary>
    private void LataaSpecial(PhysicsObject alus, int nopeus)
    {
        if(alus.Tag.ToString()=="alus1" && !p1specialkentalla)
        {
            p1specialTeho.Value += p1special_reload_speed;

        }
        if (alus.Tag.ToString() == "alus2" && !p2specialkentalla)
        {
            p2specialTeho.Value += p2special_reload_speed;
        }
    }

    /// <summary>
    /// Fires only when no special of that player is in flight. The size comes from the charge:
    /// player 1 divides by 3 and player 2 by 2, so a charge of 60 gives widths of 20 and 30. Width
    /// later sets both the explosion radius and the damage in AmmusOsuu.
    /// </summary>
    private void LaukaiseSpecial(PhysicsObject alus, int nopeus)
    {
        if(alus.Tag.ToString()=="alus1" && !p1specialkentalla)
        {
            PhysicsObject ammus = new PhysicsObject(p1specialTeho/3, p1specialTeho/3);
            ammus.Shape = Shape.Circle;
            ammus.Color = p1Color;
            ammus.X = alus.X;
            ammus.Y = alus.Y;
            
            ammus.IgnoresCollisionResponse = true;
            // The tag ends in "special", which puts 's' at index 5 for AmmusOsuu.
            ammus.Tag = alus.Tag + "special";

            AddCollisionHandler(ammus, AmmusOsuu);
            
            ammus.Image = specialKuvat[0];
            ammus.CanRotate = true;
            ammus.AngularVelocity = 3;

            Add(ammus);

            Angle suunta = alus.Angle;
            Vector speceialiNopeus = Vector.FromLengthAndAngle(specialNopeus, suunta);
            ammus.Hit(speceialiNopeus);
            // Set before the timer, so the player can neither charge nor fire until an explosion
            // clears the flag.
            p1specialkentalla = true;
            // The special explodes after specialLifeTime (1.5 s) if it has not hit anything.
            Timer.SingleShot(specialLifeTime, ()=>{ if (!ammus.IsDestroyed) Rajaytap1Special(ammus); });
            // After launch the meter drops back to 1 for the next charge.
            p1specialTeho.Value = 1;
        }
        if(alus.Tag.ToString()=="alus2" && !p2specialkentalla)
        {
            PhysicsObject ammus = new PhysicsObject(p2specialTeho / 2, p2specialTeho / 2);
            ammus.Shape = Shape.Circle;
            ammus.Color = p2Color;
            ammus.X = alus.X;
            ammus.Y = alus.Y;
            
            ammus.IgnoresCollisionResponse = true;
            // Player 2's special also gets a MaximumLifetime equal to specialLifeTime.
            TimeSpan elama = TimeSpan.FromSeconds(specialLifeTime);
            ammus.MaximumLifetime = elama;
            ammus.Tag = alus.Tag + "special";
            AddCollisionHandler(ammus,AmmusOsuu);
            
            ammus.Image = specialKuvat[0];
            ammus.CanRotate = true;
            ammus.AngularVelocity = 3;
            Add(ammus);

            Angle suunta = alus.Angle;
            Vector speceialiNopeus = Vector.FromLengthAndAngle(specialNopeus, suunta);
            ammus.Hit(speceialiNopeus);
            p2specialkentalla = true;
            // Blows up the special after specialLifeTime unless it has already been destroyed.
            Timer.SingleShot(specialLifeTime, () => { if (!ammus.IsDestroyed) Rajaytap2Special(ammus); });
            
            p2specialTeho.Value = 1;
        }
    }

    /// <summary>
    /// Explosion radius is three times the special's width. Clearing the flag lets player 1 charge
    /// and fire again. The player 2 version below does the same for player 2.
    /// </summary>
    private void Rajaytap1Special(PhysicsObject ammus)
    {
        Explosion rajahdys = new Explosion(ammus.Width*3);
        rajahdys.Position = ammus.Position;
        rajahdys.Force = 10;
        Add(rajahdys);
        ammus.Destroy();
        p1specialkentalla = false;
    }
    private void Rajaytap2Special(PhysicsObject ammus)
    {
        Explosion rajahdys = new Explosion(ammus.Width*3);
        rajahdys.Position = ammus.Position;
        rajahdys.Force = 10;
        Add(rajahdys);
        ammus.Destroy();
        p2specialkentalla = false;
    }


    /// <summary>
    /// For each player whose health is 0 or less and whose ship is not already waiting to respawn,
    /// the opponent scores, the ship is destroyed, and its respawn timer is started for one timeout.
    /// </summary>
    private void Voitto() {
        // Both players are checked on every call, so if both reach zero in the same frame, each
        // one scores.
        if (p2healthmittari <= 0 && !reSpawnTimer2.Enabled)
        {
            MessageDisplay.TextColor = p1Color;
            MessageDisplay.Add("Pelaaja 1 voitti erän!");
            p1Pisteet.Value++;
            TuhoaAlus(alus2);
            reSpawnTimer2.Start(1);
            
        }
        if (p1healthmittari <= 0 && !reSpawnTimer1.Enabled)
        {
            MessageDisplay.TextColor = p2Color;
            MessageDisplay.Add("Pelaaja 2 voitti erän!");
            p2Pisteet.Value++;
            TuhoaAlus(alus1);
            reSpawnTimer1.Start(1);
        }



    }
    /// <summary>
    /// Wraps asteroids that touch an edge bar, inset by their own width so larger asteroids land
    /// clear of the opposite bar.
    /// </summary>
    private void AsteroidiOsuu(PhysicsObject asteroidi, PhysicsObject kohde)
    {
        if(kohde.Tag.ToString()=="vasenreuna")
        {
            asteroidi.X = oikeaReuna.X - asteroidi.Width;
        }
        if (kohde.Tag.ToString() == "oikeareuna")
        {
            asteroidi.X = vasenReuna.X + asteroidi.Width;
        }
        if (kohde.Tag.ToString() == "ylareuna")
        {
            asteroidi.Y = alaReuna.Y + asteroidi.Width;
        }
        if (kohde.Tag.ToString() == "alareuna")
        {
            asteroidi.Y = ylaReuna.Y - asteroidi.Width;
        }
    }

    /// <summary>
    /// Makes a 250 radius explosion and partikkelit pieces of debris that ignore physics and vanish
    /// after 1 s. Each piece is randomly a rectangle or triangle, coloured either red-to-yellow or
    /// the ship's colour.
    /// </summary>
    private void TuhoaAlus(PhysicsObject alus)
    {
        Explosion rajahdys = new Explosion(250);
        rajahdys.X = alus.X;
        rajahdys.Y = alus.Y;
        Add(rajahdys);
        

        for (int i = 0; i < partikkelit; i++)
        {
            PhysicsObject partikkeli = new PhysicsObject(RandomGen.NextInt(1,20),RandomGen.NextInt(1,10));
            bool randomi = RandomGen.NextBool();
            if (randomi)
            {
                partikkeli.Shape = Shape.Rectangle;
            }
            else
            {
                partikkeli.Shape = Shape.Triangle;
            }

            randomi = RandomGen.NextBool();
            if (randomi)
            {
                partikkeli.Color = RandomGen.NextColor(Color.Red, Color.Yellow);
            }
            else
            {
                partikkeli.Color = alus.Color;
            }
            partikkeli.X = alus.X;
            partikkeli.Y = alus.Y;
            Vector nopeusPartikkelille= Vector.FromLengthAndAngle(RandomGen.NextDouble(0, 100), RandomGen.NextAngle());
            TimeSpan elama = TimeSpan.FromSeconds(1);
            partikkeli.MaximumLifetime = elama;
            partikkeli.Tag = "jamaa";
            partikkeli.IgnoresCollisionResponse = true;
            partikkeli.IgnoresExplosions = true;
            partikkeli.IgnoresGravity = true;
            partikkeli.IgnoresPhysicsLogics = true;
            partikkeli.KineticFriction = 0.5;
            partikkeli.LinearDamping = 0.99;
            partikkeli.Hit(nopeusPartikkelille);
            Add(partikkeli);
        }

        // The ship is stopped and removed, not destroyed, so the respawn can add the same object
        // back.
        alus.Stop();
        Remove(alus);
        
            
        
    }

    /// <summary>
    /// Runs when player 1's respawn timer fires. It puts the ship back at its start position with
    /// full health. The ship keeps its last heading, and any upgrades stay.
    /// </summary>
    private void ReSpawnp1()
    {
        alus1.X = Level.Left + 20;
        alus1.Y = 0;
        p1healthmittari.Value = AlustenHealth;
        Add(alus1);
    }
    private void ReSpawnp2()
    {
        alus2.X = Level.Right - 20;
        alus2.Y = 0;
        p2healthmittari.Value = AlustenHealth;
        Add(alus2);
    }

}
