/*
 * A card object that shows either its image face or its back and animates a flip over several
 * frames. Kaanna starts the flip and Update, which runs every frame because IsUpdated is set,
 * shrinks the width, swaps the texture when the card is nearly flat, then grows it back to the
 * width given at construction. OnkoLiikkeessa lets callers wait until a flip has finished. The
 * card also carries a grid position, a removed flag and an identifier for the game to use; the
 * height never changes.
 */
using System;
using Jypeli;

namespace Muistipeli
{
    public class Kortti : GameObject
    {
        public enum PuoliEsilla
        {
            Kuva,
            Taka
        }

        /// <summary>
        /// The width to grow back to after a flip; only its X component is read.
        /// </summary>
        protected Vector alkuperainenKoko;
        private enum LiikkeenTila
        {
            Pysahtynyt,
            Pienentyy,
            Suurentuu
        }
        private LiikkeenTila liikkeenTila;
        private PuoliEsilla puoliEsilla;

        private Image kuvapuoliTekstuuri;
        private Image takapuoliTekstuuri;

        private Paikka paikka;
        public Paikka Paikka
        {
            get { return paikka; }
            set { paikka = value; }
        }

        public Image KuvaPuoliTekstuuri
        {
            get { return kuvapuoliTekstuuri; }
            set { kuvapuoliTekstuuri = value; }
        }

        private bool poistettuPelista;
        public bool PoistettuPelista
        {
            get { return poistettuPelista; }
            set { poistettuPelista = value; }
        }


        private int tunniste;
        public int Tunniste
        {
            get { return tunniste; }
        }


        /// <summary>
        /// Sets the textures before calling AsetaPuoli, because AsetaPuoli copies one of them into
        /// Image.
        /// </summary>
        public Kortti(double leveys, double korkeus, 
            bool kuvapuoliEsilla, Image kuvapuoliTekstuuri, Image takapuoliTekstuuri, int tunnus)
            : base(leveys, korkeus, Shape.Rectangle)
        {
            this.kuvapuoliTekstuuri = kuvapuoliTekstuuri;
            this.takapuoliTekstuuri = takapuoliTekstuuri;

            this.liikkeenTila = LiikkeenTila.Pysahtynyt;

            poistettuPelista = false;

            if (kuvapuoliEsilla) AsetaPuoli(PuoliEsilla.Kuva);
            else AsetaPuoli(PuoliEsilla.Taka);

            this.IsUpdated = true;

            alkuperainenKoko = new Vector(leveys, korkeus);
            tunniste = tunnus;
        }

        public Kortti(double leveys, double korkeus,
            bool kuvapuoliEsilla,Image takapuoliTekstuuri, int tunnus)
            : base(leveys, korkeus, Shape.Rectangle)
        {
            // With no face image given, the face is a plain white image sized to the card, with
            // width and height rounded down to whole pixels.
            kuvapuoliTekstuuri = Image.FromColor((int)Math.Floor(leveys), (int)Math.Floor(korkeus), Jypeli.Color.White);
            this.takapuoliTekstuuri = takapuoliTekstuuri;

            this.liikkeenTila = LiikkeenTila.Pysahtynyt;

            poistettuPelista = false;

            if (kuvapuoliEsilla) AsetaPuoli(PuoliEsilla.Kuva);
            else AsetaPuoli(PuoliEsilla.Taka);

            this.IsUpdated = true;

            alkuperainenKoko = new Vector(leveys, korkeus);
            tunniste = tunnus;
        }


        /// <summary>
        /// Only starts the shrink phase. A call made while the card is growing switches it back to
        /// shrinking from its current width.
        /// </summary>
        public void Kaanna()
        {
            liikkeenTila = LiikkeenTila.Pienentyy;
        }

        public bool OnkoLiikkeessa()
        {
            if (liikkeenTila == LiikkeenTila.Pysahtynyt) return false;
            else return true;
        }

        public PuoliEsilla KumpiPuoliEsilla()
        {
            return puoliEsilla;
        }

        /// <summary>
        /// Keeps puoliEsilla and the displayed Image in step.
        /// </summary>
        private void AsetaPuoli(PuoliEsilla puoli)
        {
            puoliEsilla = puoli;
            switch (puoli)
            {
                case PuoliEsilla.Kuva:
                    this.Image = kuvapuoliTekstuuri;
                    break;
                case PuoliEsilla.Taka:
                    this.Image = takapuoliTekstuuri;
                    break;
            }
        }

        public override void Update(Time time)
        {
            if (liikkeenTila == LiikkeenTila.Pienentyy)
            {
                // Shrinks by 3 per frame and stops at 3 or below. Starting from width w, it ends
                // at w mod 3, or at 3 when w divides by 3. For example, 100 ends at 1 and 99 ends
                // at 3.
                if (this.Width > 3)
                {
                    this.Size = new Vector(this.Width - 3, this.Height);
                }
                if (this.Width <= 3)
                {
                    // The side swaps while the card is at its narrowest, so the texture change is
                    // hard to see.
                    if (puoliEsilla == PuoliEsilla.Kuva)
                    {
                        AsetaPuoli(PuoliEsilla.Taka);
                    }
                    else
                    {
                        AsetaPuoli(PuoliEsilla.Kuva);
                    }
                    liikkeenTila = LiikkeenTila.Suurentuu;
                }
            }
            // This is not else-linked to the block above, so the frame that swaps the side also
            // takes the first grow step.
            if (liikkeenTila == LiikkeenTila.Suurentuu)
            {
                // Growing by 3 from the leftover width reaches the original width exactly. For
                // example, 1 grows to 4 and on up to 100, so the flip stops at the card's real
                // size.
                if (this.Width < alkuperainenKoko.X)
                {
                    this.Size = new Vector(this.Width + 3, this.Height);
                }
                if (this.Width >= alkuperainenKoko.X)
                {
                    liikkeenTila = LiikkeenTila.Pysahtynyt;
                }
            }

            base.Update(time);
        }


    }
}
