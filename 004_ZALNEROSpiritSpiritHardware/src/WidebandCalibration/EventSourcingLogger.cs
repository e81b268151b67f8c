/*
 * Logs lines to a text file named from a title and the creation time. The constructor creates or
 * truncates the file. The implicit conversion lets an instance be passed wherever an
 * Action<string, Func<string>> is expected, and each call appends to the file.
 */
namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    using System;
    using System.IO;

    using ZALNERO.Common.CommonTools.DateTimeTools;

    internal class EventSourcingLogger
    {
        private readonly string filename;

        public EventSourcingLogger(string title)
        {
            // The relative name places the file in the process's current directory.
            this.filename = title + ' ' + DateTime.Now.ToIso8601String() + " Data.txt";
            // FileMode.Create empties any existing file with the same name.
            using (new FileStream(this.filename, FileMode.Create))
            {
            }
        }

        public static implicit operator Action<string, Func<string>>(EventSourcingLogger eventSourcingLogger) => eventSourcingLogger.Action;

        private void Action(string line, Func<string> dataFunc)
        { 
            // The file is opened in append mode and closed again on every call, so no handle stays
            // open between calls.
            using (var fileStream = new FileStream(this.filename, FileMode.Append))
            using (TextWriter tw = new StreamWriter(fileStream, System.Text.Encoding.UTF8))
            {
                tw.WriteLine(line);
                // The data delegate is optional and runs only at write time, after the line itself
                // is written.
                if (dataFunc != null)
                {
                    tw.WriteLine(dataFunc());
                }
            }
        }
    }
}
