/*
 * Solves the model for one data file, taken from the first argument or a default, timing it with a
 * Stopwatch and appending the file name, any Concert exception and the elapsed time to a results
 * log.
 */
using System;
using System.Diagnostics;
using System.IO;
using ILOG.Concert;
using ILOG.CPLEX;
namespace DefaultCBC
{
    class Program
    {
        static void Main(string[] args)
        {
            string datafile = "case5_beam5.txt";

            if (args.Length > 0)
            {
                datafile = args[0]; 
            }



            // Append mode keeps results from earlier runs in the same log.
            StreamWriter textfile = new StreamWriter(@"C:\RunResults\defcbc_st.txt", true);
            textfile.WriteLine(datafile);

            Stopwatch sw = new Stopwatch();
            sw.Start();


            try
            {

                SolveModel solve = new SolveModel(datafile);

            }


            catch (ILOG.Concert.Exception e)
            {
                Console.WriteLine("Concert exception caught: " + e);
                textfile.WriteLine("Concert exception caught: " + e);

            }

            sw.Stop();

            TimeSpan ts = sw.Elapsed;
            // Milliseconds/10 gives hundredths, e.g. 1.234 s prints as 00:00:01.23.
            string runtime = string.Format
                ("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
            Console.Write("Time Elapsed: ");
            Console.WriteLine(runtime, "RunTime");

            textfile.WriteLine("Time Elapsed: {0}", runtime);
            textfile.WriteLine();
            textfile.Close();



        }

    }
}
