/*
 * Greedily peels rectangles off the data matrix and reports the number of passes and the summed
 * beam-on time. Each pass takes the rectangle with the largest indexofrect, subtracts its minimum
 * from every cell it covers, adds that minimum to bot and flags its match in qy. It then refreshes
 * and prunes the rectangles through Update and RemoveRect. Afterwards the matrix is restored from
 * a copy, and the results go to the console and to swg, which the caller closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Heuristics
{
    class GH
    {
        public StreamWriter swg;
        double sum;
        public int r;
        ReadSubmatrix hrs;
        double[,] hmatrix;
        public double[] qy;
        /// <summary>
        /// Snapshot of the rectangles left after the first RemoveRect. qy is indexed against this
        /// snapshot because the live list shrinks as rectangles are removed, so matches are found
        /// by comparing corner coordinates.
        /// </summary>
        List<Rectangle> clonelist = new List<Rectangle>();
        int c;
        double bot;

        public GH(string Datafile)
        {
            swg = new StreamWriter("C:\\RunResults\\\\GHresults.txt", true);
            swg.WriteLine(Datafile);
            hrs = new ReadSubmatrix(Datafile);
            hrs.RemoveRect();
            c = hrs.ListOfRectangles().Count;
            // Separate copy of the starting matrix, written back after the loop to undo the
            // subtractions.
            hmatrix = (double[,])hrs.myMatrix().Clone();
            for (int i = 0; i < hrs.ListOfRectangles().Count; i++)
            {
                clonelist.Add(hrs.ListOfRectangles()[i].Clone());
            }

            qy = new double[hrs.ListOfRectangles().Count];

            for (int row = 0; row < hrs.rownum; row++)
            {
                for (int col = 0; col < hrs.colnum; col++)
                {
                    sum = sum + hrs.myMatrix()[row, col];
                }
            }

            for (int i = 0; i < hrs.ListOfRectangles().Count; i++)
            {
                qy[i] = 0;
            }

            int indexBig = hrs.FindMax();
            bot = 0;
            // Stops once the remaining total drops to 0.01 or below, a tolerance for
            // floating-point leftovers from repeated subtraction.
            while (sum > 0.01)
            {
                for (int i = hrs.ListOfRectangles()[indexBig].xi; i <= hrs.ListOfRectangles()[indexBig].xf; i++)
                {
                    for (int j = hrs.ListOfRectangles()[indexBig].yi; j <= hrs.ListOfRectangles()[indexBig].yf; j++)
                    {
                        hrs.myMatrix()[i, j] = hrs.myMatrix()[i, j] - hrs.ListOfRectangles()[indexBig].minofrect;
                    }
                }
                // After UpdateIndex, indexofrect equals area times minimum, which is the amount
                // just removed. For example, a 2x3 rectangle with minimum 4 lowers sum by 24 and
                // raises bot by 4.
                sum = sum - hrs.ListOfRectangles()[indexBig].indexofrect;
                bot = bot + hrs.ListOfRectangles()[indexBig].minofrect;
                int xi = hrs.ListOfRectangles().ElementAt(indexBig).xi;
                int xf = hrs.ListOfRectangles().ElementAt(indexBig).xf;
                int yi = hrs.ListOfRectangles().ElementAt(indexBig).yi;
                int yf = hrs.ListOfRectangles().ElementAt(indexBig).yf;
                for (int i = 0; i < clonelist.Count; i++)
                {
                    if (clonelist[i].xi == xi && clonelist[i].xf == xf && clonelist[i].yi == yi && clonelist[i].yf == yf)
                    {
                        qy[i] = 1;
                    }
                }
                hrs.Update();
                hrs.RemoveRect();
                indexBig = hrs.FindMax();
                r += 1;
            }
            for (int i = 0; i < hrs.rownum; i++)
            {
                for (int j = 0; j < hrs.colnum; j++)
                {
                    hrs.myMatrix()[i, j] = hmatrix[i, j];
                }
            }
            swg.WriteLine("GH-Cardinality: {0}", r);
            Console.WriteLine("GH-Cardinality: {0}", r);
            swg.WriteLine("GH-beam_on_time: {0}", bot);
            Console.WriteLine("GH-beam_on_time: {0}", bot);
        }
    }
}
