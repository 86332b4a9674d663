/*
 * Chooses one heuristic, runs it on a data file and times it. The constructor hardwires the flags
 * so that LR runs with its bbox and optimization options on, then calls ifunct. Each wrapper times
 * the heuristic's constructor and prints the elapsed time. It then appends that time to the
 * heuristic's result writer and closes the writer.
 */
using System;
using System.Diagnostics;

namespace Heuristics
{
    class Selection
    {
        public bool SelectGH;
        public bool SelectDAIHU1;
        public bool SelectDAIHU2;
        public bool SelectLR;
        /// <summary>
        /// Passed to LR by the constructor; only bbox and optimization are switched on.
        /// </summary>
        public bool LRmasteragg, LRmasterbbox, LRoptimization;

        public Selection(string DataFile)
        {
            SelectGH = false;
            SelectDAIHU1 = false;
            SelectDAIHU2 = false;
            SelectLR = true;
            LRmasteragg = false;
            LRmasterbbox = true;
            LRoptimization = true;
            ifunct(DataFile, LRmasteragg, LRmasterbbox, LRoptimization);
        }

        /// <summary>
        /// Checks the flags in the order GH, DAIHU1, DAIHU2, LR and runs only the first that is
        /// true; with all flags false nothing runs.
        /// </summary>
        public void ifunct(string dataFile, bool agg, bool bbox, bool opt)
        {
            if (SelectGH)
            {
                GreedyHeu(dataFile);
            }
            else if (SelectDAIHU1)
            {
                Daihu1Heu(dataFile);
            }
            else if (SelectDAIHU2)
            {
                Daihu2Heu(dataFile);
            }
            else if (SelectLR)
            {
                LRHeu(dataFile, agg, bbox, opt);
            }
        }

        /// <summary>
        /// The whole GH run happens inside its constructor, so the stopwatch around it measures the
        /// full heuristic but not the file close.
        /// </summary>
        public void GreedyHeu(string DataFile)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            GH MyGH = new GH(DataFile);
            sw.Stop();
            TimeSpan ts = sw.Elapsed;
            // Formats hours, minutes, seconds and hundredths: 1234 ms elapsed prints as
            // 00:00:01.23.
            String elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
            Console.Write("Time Elapsed: ");
            Console.WriteLine(elapsedTime, "RunTime");
            MyGH.swg.WriteLine("Time Elapsed: {0}", elapsedTime);
            MyGH.swg.WriteLine();
            // Closing flushes the appended results to the file; the writer stays open until this
            // point.
            MyGH.swg.Close();
        }

        public void Daihu1Heu(string DataFile)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            DAIHU1 MyDAIHU = new DAIHU1(DataFile);
            sw.Stop();
            TimeSpan ts = sw.Elapsed;
            String elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
            Console.Write("Time Elapsed: ");
            Console.WriteLine(elapsedTime, "RunTime");
            MyDAIHU.swg.WriteLine("Time Elapsed: {0}", elapsedTime);
            MyDAIHU.swg.WriteLine();
            MyDAIHU.swg.Close();
        }

        public void Daihu2Heu(string DataFile)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            DAIHU2 MyDAIHU = new DAIHU2(DataFile);
            sw.Stop();
            TimeSpan ts = sw.Elapsed;
            String elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
            Console.Write("Time Elapsed: ");
            Console.WriteLine(elapsedTime, "RunTime");
            MyDAIHU.swg.WriteLine("Time Elapsed: {0}", elapsedTime);
            MyDAIHU.swg.WriteLine();
            MyDAIHU.swg.Close();
        }

        public void LRHeu(string DataFile, bool agr, bool bbox, bool optim)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // LR also does its work in its constructor and exposes its writer as sw rather than
            // swg.
            LR MyLR = new LR(DataFile, agr, bbox, optim);
            sw.Stop();
            TimeSpan ts = sw.Elapsed;
            String elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
            Console.Write("Time Elapsed: ");
            Console.WriteLine(elapsedTime, "RunTime");
            MyLR.sw.WriteLine("Time Elapsed: {0}", elapsedTime);
            MyLR.sw.WriteLine();
            MyLR.sw.Close();
        }
    }
}
