using System.IO;
using Example;
using Xunit;

namespace Tests
{
    public class JobTests
    {
        [Fact]
        public void Load_PutsKiraInTheSurvivorList()
        {
            var output = new StringWriter();
            using (var host = new Host(output))
                host.Load();
            Assert.Contains("survivor 100: Yoshikage Kira, Killer Queen", output.ToString());
        }
    }
}
