/*
 * Row and column of a card's place in the grid.
 */
namespace Muistipeli
{
    public struct Paikka
    {
        public int Rivi, Sarake;
        public Paikka(int rivi, int sarake)
        {
            Rivi = rivi;
            Sarake = sarake;
        }
    }
}
