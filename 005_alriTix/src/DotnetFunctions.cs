/*
 * Splits a text file into numbered part files of at most a set number of lines each, and returns
 * their paths in creation order. The one-argument overload takes the directory, base name and
 * extension from the given path. It then calls the full overload with a limit of one million lines
 * and the output directory set to the input's own directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace alriTix
{
public class DotnetFunctions
    {
        public DotnetFunctions()
        {

        }

        /// <summary>
        /// Example: "C:\d\data.csv" gives parts "C:\d\data1.csv", "C:\d\data2.csv" and so on.
        /// </summary>
        public string[] splitAtextfile(string inputFileFullPath)
        {
            string inputFileName = Path.GetFileName(inputFileFullPath);
            string inputFilePath = Path.GetDirectoryName(Path.GetFullPath(inputFileFullPath));
            string outputFilesName = Path.GetFileNameWithoutExtension(inputFileFullPath);
            string outputFilesExtension = Path.GetExtension(inputFileFullPath);
            
            return splitAtextfile(inputFilePath, inputFileName, 1000000, inputFilePath, outputFilesName, outputFilesExtension);
        }
        public string[] splitAtextfile(string inputFilePath, string inputFileName, 
            int splitWithMaxLines = 1000000, string outputFilesPath = "", string outputFilesName = "split", string outputFilesExtension = ".txt")
        {
            List<string> splitOutFiles = new List<string>();

            // Paths are joined with a backslash, so a Windows-style separator is assumed.
            string inputFile = inputFilePath + "\\" + inputFileName;

            if (string.IsNullOrEmpty(outputFilesPath))
                outputFilesPath = inputFilePath;

            string outputFiles = outputFilesPath + "\\" + outputFilesName;

            using (FileStream fileStream = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    int splittedFileLinesCount = 0;
                    int splittedFilesCount = 1;
                    string line;

                    // The first part is opened before any line is read, so an empty input still
                    // produces one empty part.
                    string outFile = outputFiles + splittedFilesCount + outputFilesExtension;
                    StreamWriter streamWriter = new StreamWriter(outFile);
                    splitOutFiles.Add(outFile);

                    while ((line = streamReader.ReadLine()) != null)
                    {
                        splittedFileLinesCount++;

                        // With a limit of 2 and lines a, b, c: a sets the count to 1 and b to 2,
                        // and the part is closed. Then c sets it to 3, which opens a second part
                        // and resets the count to 1. A new part is opened only when a line
                        // arrives, so an input of exactly 2 lines leaves no empty trailing part.
                        if (splittedFileLinesCount > splitWithMaxLines)
                        {
                            splittedFileLinesCount = 1;
                            splittedFilesCount++;
                            outFile = outputFiles + splittedFilesCount + outputFilesExtension;
                            streamWriter = new StreamWriter(outFile);
                            splitOutFiles.Add(outFile);
                        }
                        streamWriter.WriteLine(line);

                        // Closing the writer as soon as a part is full flushes it. The final
                        // Dispose after the loop may then hit an already closed writer, and
                        // StreamWriter tolerates that.
                        if (splittedFileLinesCount == splitWithMaxLines)
                        {
                            streamWriter.Dispose();
                        }
                    }
                    streamWriter.Dispose();
                }
            }
            return splitOutFiles.ToArray();
        }
    }
}
