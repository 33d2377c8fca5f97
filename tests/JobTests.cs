using Xunit;

namespace Tests
{
    public class JobTests
    {
        [Fact]
        public void Load_PutsKiraInTheSurvivorList()
        {
            using (var game = new Game())
                Assert.Contains("survivor 100: Yoshikage Kira, Killer Queen", game.Log);
        }
    }
}
