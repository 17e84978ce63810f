using System.Linq;
using Jypeli;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

public class MuistipeliTests
{
    [Fact]
    public void AlkuValikossaOnElainsarja()
    {
        using var peli = new Muistipeli.Muistipeli();
        peli.RunOneFrame();
        GameObject sarja = Assert.Single(Apu.Pelissa<GameObject>(peli));
        Assert.Equal("elaimet", sarja.Tag);
        bool lopetti = false;
        peli.Exiting += (s, e) => lopetti = true;
        Apu.Paina(peli, Keys.Escape);
        Assert.True(lopetti);
    }
}
