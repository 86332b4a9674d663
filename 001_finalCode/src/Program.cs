/*
 * Runs SolveModel on the data file named by the first argument or a default and times the whole
 * run with a Stopwatch. It then prints the elapsed time and appends the file name and time to a
 * log file.
 */
using System;
using System.IO;
using ILOG.Concert;
using ILOG.CPLEX;

namespace finalCode
{
    class Program
    {
        
        static void Main(string[] args)
        {
            string dataFile = @"data4.txt";
            if (args.Length > 0)
                dataFile = args[0];

            StreamWriter sw; //used IO here

            sw = new StreamWriter(@"C:\RunResults\\fcTimes.txt", true);

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            try
            {
             SolveModel run = new SolveModel(dataFile);

            }
            catch (ILOG.Concert.Exception ex)
            {
                // Only Concert exceptions are caught here; after one is logged, timing and the log
                // entry still follow.
                Console.WriteLine("Concert exception caught: " + ex);
                sw.WriteLine(ex);
            }

            stopwatch.Stop();

            TimeSpan ts = stopwatch.Elapsed;

            // Formats as hours:minutes:seconds.hundredths; for 61234 ms the result is 00:01:01.23.
            string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
            Console.Write("Time Elapsed: ");
            Console.WriteLine("{0}", elapsedTime);

            sw.Write(dataFile);

              sw.WriteLine(": {0}", elapsedTime);
              sw.WriteLine();
              sw.Close();
        }
    }
}
