/*
 * Wraps ZipFile to zip a whole directory into a new archive and to unpack an archive into a
 * folder.
 */
using System;
using System.IO.Compression;

namespace garvaNor
{
    class ssCompressExtractFiles : ssObject
    {
        public Boolean CompressAll(String cSourcePath, String cZipPath)
        {
            try
            {
                ZipFile.CreateFromDirectory(cSourcePath, cZipPath);
            }
            catch (Exception e)
            {
                throw e;
            }
            // True is returned only when ZipFile raised nothing, so failures reach the caller as
            // exceptions and never as false.
            return true;
        }

        public Boolean ExtractAll(String cZipPath, String cDestinationPath)
        {
            try
            {
                ZipFile.ExtractToDirectory(cZipPath, cDestinationPath);
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

    }
}
