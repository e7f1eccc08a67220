/*
 * Reads the command line as exactly three positional values plus an optional /RAS switch in any
 * position, hands them to CrystalFilter.DoImport, and reports the outcome only through the process
 * exit code.
 */
using System;

namespace CrystalReportImporter
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("WELSANO, Version 2.0.20182.314");
            Console.WriteLine("Crystal Report Importer for VS2008");

            bool RAS = false;
            string[] parameters = new string[3];
            int count = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "/RAS")
                    RAS = true;
                else
                {
                    // Extra positional arguments are counted but not stored, so four values still
                    // fail the count check below.
                    if (count < parameters.Length)
                        parameters[count] = args[i];
                    count++;
                }
            }

            // For example, two values give count 2, which exits with code 1 before any import.
            if (count != 3)
            {
                Environment.ExitCode = 1;
                return;
            }
            try
            {
                ReportDesignerApp.Util.CrystalFilter.DoImport(parameters[0], parameters[1], parameters[2], RAS);
            }
            catch (TypeInitializationException)
            {
                // This handler must come before the general one, which would otherwise turn a type
                // initializer failure into code 2.
                Environment.ExitCode = 4;
            }
            catch (Exception)
            {
                Environment.ExitCode = 2;
            }
        }
    }
}
