/*
 * Waits for the running process whose ID is given on the command line to exit, then starts the
 * executable named on the command line. Arguments are read as key-value pairs. Any failure prints
 * its message and pauses for console input.
 */
using System;

namespace FilterProDt.Restarter
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                int currentFilterProProcessID = -1;
                System.Diagnostics.Process newfilterproProcess = new System.Diagnostics.Process();
                string lastarg = string.Empty;
                // Arguments are consumed in pairs, a key then its value:
                // "currentFilterProProcessID 1234 newProcessName app.exe" sets both, an unknown
                // key skips its value, and a trailing unpaired key is ignored.
                foreach (string s in args)
                {
                    Console.WriteLine(s);
                    //build the command line info
                    if (lastarg == string.Empty)
                    {
                        lastarg = s;
                    }
                    else
                    {
                        switch (lastarg)
                        {
                            case "currentFilterProProcessID":
                                // A non-numeric value throws here and lands in the outer handler.
                                currentFilterProProcessID = int.Parse(s);
                                break;
                            case "newProcessName":
                                newfilterproProcess.StartInfo.FileName = s;
                                break;
                            default:
                                break;
                        }
                        lastarg = string.Empty;
                    }


                }
                Console.WriteLine("Restarting FilterPro Desktop.");
                //attach to the old process; one that has already ended leaves nothing to wait for
                System.Diagnostics.Process oldprocess = null;
                // The filter swallows only the missing-process error for a supplied ID; with no ID
                // given, the lookup of -1 fails into the outer handler.
                try
                {
                    oldprocess = System.Diagnostics.Process.GetProcessById(currentFilterProProcessID);
                }
                catch (ArgumentException) when (currentFilterProProcessID != -1)
                {
                }
                //wait 
                while (oldprocess != null && oldprocess.HasExited == false)
                {
                    // HasExited is re-read every half second until the old process ends.
                    System.Threading.Thread.Sleep(500);
                }
                //start the new process
                newfilterproProcess.Start();

                return;

            }
            catch (Exception exp)
            {
                System.Console.WriteLine(exp.Message);
                System.Console.WriteLine("Failed to start FilterPro Desktop.");
                // Blocks until input so the error stays readable.
                System.Console.Read();
                return;
            }
        }
    }
}
