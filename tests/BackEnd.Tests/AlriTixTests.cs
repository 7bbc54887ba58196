using System.IO;
using Xunit;

namespace BackEnd.Tests
{
    public class AlriTixTests
    {
        [Fact]
        public void SplitAtextfileSplitsIntoFilesOfAtMostNLines()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "in.txt"), new[] { "1", "2", "3", "4", "5" });

            string[] parts = new alriTix.DotnetFunctions().splitAtextfile(dir, "in.txt", 2, dir, "part", ".txt");

            Assert.Equal(3, parts.Length);
            Assert.Equal(new[] { "1", "2" }, File.ReadAllLines(Path.Combine(dir, "part1.txt")));
            Assert.Equal(new[] { "5" }, File.ReadAllLines(Path.Combine(dir, "part3.txt")));
        }
    }
}
