/*
 * Reads grid definition rows from an XML resource and decides column visibility by running a
 * method in an assembly that the column's expression names.
 */
using System;
using System.Data;
using System.Reflection;


namespace garvaNor.Controls
{
    internal class ssGridFunctionality
    {
        internal DataRow[] GetControlsRows(string xmlResourceName, string assemblyFileName, string filter = "")
        {
            DataTable dtResource = ssFunctions.Xml2DataTable(ssResource.GetString(xmlResourceName, assemblyFileName), ssConstants.XmlString);
            return dtResource.Select(filter);
        }

        String[] extensions = { "Dll", "Exe" };

        internal Boolean IsColumnVisible(String columnIf)
        {
            Boolean bretVal = true;

            if (columnIf.ssEmpty()) return (bretVal);

            columnIf = columnIf.Trim();
            String[] splitter = columnIf.Split('.');
            String TestDLL = "";
            String fileName = "";
            Boolean fileFound = false;

            // Tries longer and longer dotted prefixes as Dll and then Exe files in AssamblyFolder.
            // For Rules.Grid.Checker.Show(1,2) it checks Rules.Dll, Rules.Exe, Rules.Grid.Dll and
            // so on, and stops at the first file that exists. If none exists, the column stays
            // visible.
            foreach (String spliter in splitter)
            {
                TestDLL += (TestDLL.ssEmpty() ? "" : ".") + spliter.Trim();
                foreach (String ext in extensions)
                {
                    fileName = ssApp.oApp.AssamblyFolder +"\\"+ TestDLL + "." + ext;
                    if (System.IO.File.Exists(fileName))
                    {
                        fileFound = true;
                        break;
                    }
                }
                if (fileFound) break;
            }
            if (!fileFound) return (true);
            string namespaceName = columnIf.Substring(0, columnIf.LastIndexOf('.'));
            // The expression must end in a parenthesised argument list with no dots inside it, or
            // these Substring calls throw or split wrongly. For the example, the type is
            // Rules.Grid.Checker, the method is Show and p is {"1","2"}.
            string argument = columnIf.Substring(columnIf.LastIndexOf('('), (columnIf.LastIndexOf(')') - columnIf.LastIndexOf('(')) + 1);
            string methodName = columnIf.Substring(columnIf.LastIndexOf('.') + 1).Replace(argument, "");
            Assembly codeAssembly = Assembly.LoadFrom(fileName);
            object classInstance = codeAssembly.CreateInstance(namespaceName);
            string[] p = argument.Trim(new char[] { '(', ')' }).Split(new char[] { ',' });

            Type dynaClassType;
            dynaClassType = codeAssembly.GetType(namespaceName);
            // The method must be public, take a single string[] and return Boolean.
            bretVal = (Boolean)dynaClassType.GetMethod(methodName).Invoke(classInstance, new object[] { p });
            return (bretVal);
        }
    }
}
