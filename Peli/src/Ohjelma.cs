#if WINDOWS || XBOX
static class Ohjelma
{
    /// <summary>
    /// Pääohjelman aloituspiste
    /// </summary>
    static void Main(string[] args)
    {
        using (Peli peli = new Peli())
        {
            peli.Run();
        }
    }
}
#endif
