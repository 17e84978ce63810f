namespace Muistipeli
{
#if WINDOWS || XBOX
    static class Ohjelma
    {
        /// <summary>
        /// Pääohjelman aloituspiste
        /// </summary>
        static void Main(string[] args)
        {
            using (Muistipeli peli = new Muistipeli())
            {


                peli.Run();
            }
        }
    }
#endif
}
