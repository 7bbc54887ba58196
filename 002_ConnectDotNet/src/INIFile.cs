/*
 * Reads the web application's INI file (shrdbms_web.ini), which lies in the home folder two
 * levels above the web root (ssApplication.cHomeDir), as ssApplication.LoadIni does.
 */
using System.Text;

namespace Connect_DotNet
{
    public class INIFile
    {
        public string path;

        public INIFile(string cIniFileName)
        {
            path = garvaNor.ssApp.oApp.cHomeDir + "\\" + cIniFileName;
        }

        /// <summary>
        /// The key's value in the section, or "" when it is missing.
        /// </summary>
        public string Read(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(1024);
            garvaNor.ssApplication.GetPrivateProfileString(Section, Key, "", temp, temp.Capacity, path);
            return temp.ToString();
        }
    }
}
