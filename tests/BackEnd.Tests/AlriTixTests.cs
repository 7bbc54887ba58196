/*
 * Checks that splitAtextfile breaks a text file into numbered files of at most N lines each and
 * returns their paths. Each test writes into its own random folder under the temp path.
 */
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

            // The five lines split two per file give part1 {1,2}, part2 {3,4} and part3 {5}, so
            // three paths are returned.
            string[] parts = new alriTix.DotnetFunctions().splitAtextfile(dir, "in.txt", 2, dir, "part", ".txt");

            Assert.Equal(3, parts.Length);
            Assert.Equal(new[] { "1", "2" }, File.ReadAllLines(Path.Combine(dir, "part1.txt")));
            Assert.Equal(new[] { "5" }, File.ReadAllLines(Path.Combine(dir, "part3.txt")));
        }

        // The one-argument form splits beside the file, into <name>1<extension>, ...
        [Fact]
        public void SplitAtextfileOfAFullPathWritesBesideTheFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "six.txt"), new[] { "1", "2" });

            // Two lines make one part, six1.txt. The expected path is joined with a backslash, so
            // it holds only where that is the path separator.
            Assert.Equal(dir + "\\six1.txt", Assert.Single(new alriTix.DotnetFunctions().splitAtextfile(Path.Combine(dir, "six.txt"))));
            Assert.Equal(new[] { "1", "2" }, File.ReadAllLines(Path.Combine(dir, "six1.txt")));
        }
    }
}
