/*
 * Writes single log messages to a text file and builds one-line text descriptions of Revit
 * elements for those messages.
 */
using System.IO;
using System;
using ZalroZa.Settings;

namespace ZalroZa.Logging
{
    [Obsolete("Use Serilog logger instead")]
    internal class Logger
    {
        public static void WriteIntoFile(string message, string path = "", bool append = true)
        {
            // For this one exact path the call writes nothing.
            if (path == "C:\\Revit\\test.txt") return;
            if (path == "")
            {
                // An empty path means log.txt in the directory reported by RuntimeSettings.
                path = Path.Combine(RuntimeSettings.GetExecutingDirectory(), "log.txt");
            }
            // The file is opened and closed on every call; append false replaces its contents with
            // this message.
            using (StreamWriter sw = new StreamWriter(path, append))
            {
                sw.WriteLine(message);
            }
        }

        public static string ElementDescription(Autodesk.Revit.DB.Element e)
        {
            if (e == null)
            {
                return "<null>";
            }

            var fi = e as Autodesk.Revit.DB.FamilyInstance;
            string type = e.GetType().Name;
            string catText = e.Category == null ? string.Empty : e.Category.Name + " ";
            string famText = fi == null ? string.Empty : fi.Symbol.Family.Name + " ";
            // The symbol name is added only when it differs from the element name.
            string symText = fi == null || e.Name.Equals(fi.Symbol.Name)
                ? string.Empty : fi.Symbol.Name + " ";

            // Example: type FamilyInstance, category Doors, family Door, symbol name equal to the
            // element name A, id 42 gives "FamilyInstance Doors Door <42 A>".
            return string.Format("{0} {1}{2}{3}<{4} {5}>", type, catText, famText, symText, e.Id.IntegerValue, e.Name);
        }
    }
}
