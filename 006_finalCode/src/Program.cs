/*
 * Chooses a data file (the first command-line argument, otherwise a default name) and builds a
 * SolveModel with fixed option flags. It then appends the file name and the wall-clock time of
 * that construction to a run log. Only ILOG Concert exceptions are caught; they are printed and
 * written to the log before the time.
 */
using System;
using System.IO;
using ILOG.Concert;
using ILOG.CPLEX;
using System.Diagnostics;

namespace finalCode
{
    class Program
    {
        static void Main(string[] args)
        {
            String datafile = "data0.txt";
            // These flags are passed by position to SolveModel, so their order here must match its
            // constructor's parameters.
            bool daihu2Used = false;
            bool ghUsed = true;
            bool originalModel = false;
            bool orModelBBox = false;
            bool orModelAgg = false;
            bool masterBBox = true;
            bool masterAgg = true;
            bool dualModelUsed = true;
            bool refConflictUsed = true;
            bool writeCuts = false;

            if (args.Length > 0)
            {
                datafile = args[0];
            }

            //create a file to save run times in C:\RunResults\fcTimes.txt
            StreamWriter sw2 = new StreamWriter(@"C:\RunResults\\fcTimes.txt", true);

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // All solving work happens in this constructor call, so the stopwatch measures it.
                // Exceptions of other types are not caught and leave Main before the time is
                // logged.
                SolveModel newSolve = new SolveModel(datafile, daihu2Used, ghUsed, originalModel, orModelBBox, orModelAgg, masterBBox, masterAgg, dualModelUsed, refConflictUsed, writeCuts);
            }

            catch (ILOG.Concert.Exception exc)
            {
                Console.WriteLine("Concert exception caught: " + exc);
                sw2.WriteLine(exc);
            }

            // The time is shown as hours:minutes:seconds.hundredths. For example, 65.237 s gives
            // 00:01:05.23. Whole days are not part of Hours.
            stopwatch.Stop();
            // Get the elapsed time as a TimeSpan value.
            TimeSpan ts = stopwatch.Elapsed;

            // Format and display the TimeSpan value.
            String elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
                ts.Hours, ts.Minutes, ts.Seconds,
                ts.Milliseconds / 10);

            Console.Write("Time Elapsed: ");
            // elapsedTime serves as the format string with "RunTime" as its argument; it has no
            // placeholders, so only the time prints.
            Console.WriteLine(elapsedTime, "RunTime");

            // Each run adds a line such as "data0.txt: 00:01:05.23" and then a blank line.
            sw2.Write(datafile);
            sw2.WriteLine(": {0}", elapsedTime);
            sw2.WriteLine();
            sw2.Close();
        }
    }
}
