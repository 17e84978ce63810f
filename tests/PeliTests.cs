using System.Linq;
using Jypeli;
using Xunit;
using Keys = Microsoft.Xna.Framework.Input.Keys;

public class PeliTests
{
    [Fact]
    public void AlkuKentallaOnAluksetReunatJaAsteroidit()
    {
        using var peli = new Peli();
        peli.RunOneFrame();
        var tagit = Apu.Pelissa<PhysicsObject>(peli).Select(o => o.Tag.ToString()).ToList();
        Assert.Contains("alus1", tagit);
        Assert.Contains("alus2", tagit);
        Assert.All(new[] { "vasenreuna", "oikeareuna", "ylareuna", "alareuna" }, t => Assert.Contains(t, tagit));
        Assert.Equal(5, tagit.Count(t => t.StartsWith("asteroidi")));
    }
}
