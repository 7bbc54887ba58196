/*
 * Reads embedded strings and icons from a named assembly, with ssCommon.dll as the default. Every
 * getter goes through GetResourceManager, which loads the assembly and builds a new
 * ResourceManager on each call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;

namespace garvaNor
{
    public static class ssResource
    {
        public static Icon GetIcon(string resourceNameName, string resourceFileName = "")
        {
            // The cast throws InvalidCastException when the named object is not an Icon.
            return (Icon)GetResourceManager(resourceFileName).GetObject(resourceNameName);
        }
        public static string GetString(string resourceNameName, string dllName = "")
        {
            // ResourceManager.GetString returns null when no string has that name.
            return GetResourceManager(dllName).GetString(resourceNameName);
        }
        public static string GetControlFile(string resourceNameName, string dllName = "")
        {
            return GetString(resourceNameName, dllName);
        }
        public static ResourceManager GetResourceManager(string resourceFileName = "")
        {
            resourceFileName = resourceFileName.ssEmpty() ? "ssCommon.dll" : resourceFileName;
            // This is the expected base name; for example, ssCommon.dll gives
            // ssCommon.Properties.Resources.
            string resourceReference = Path.GetFileNameWithoutExtension(resourceFileName) + ".Properties.Resources";

            Assembly thisAsm = Assembly.LoadFrom(ssFunctions.GetAssemblyFileName(resourceFileName));

            // Get all resources and find this resources name
            string[] resourceNames = thisAsm.GetManifestResourceNames();
            // Manifest names are compared without the .resources suffix, ignoring case and outer
            // spaces. On a match, the manifest's own spelling is kept, because manifest lookups
            // need the exact name. With no match, the built name is used as it is.
            foreach (string s in resourceNames)
            {
                string temp = s.Replace(".resources", "");
                if (temp.ToUpper().Trim() == resourceReference.ToUpper().Trim())
                {
                    resourceReference = temp;
                    break;
                }
            }
            return new System.Resources.ResourceManager(resourceReference, thisAsm);
        }
    }
}
