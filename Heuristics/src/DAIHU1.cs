/*
 * Breaks the matrix read by ReadSubmatrix into rectangles, picking greedily. Each round takes the
 * rectangle index that FindMaxSize returns, subtracts that rectangle's minofrect from all of its
 * cells, and refreshes hrs with Update and RemoveRect before the next pick. Rounds stop once the
 * running cell total is 0.01 or less. Chosen rectangles are flagged in qy, r counts the rounds and
 * bot sums the subtracted minima. The matrix is then copied back from hmatrix, and the results are
 * appended to the output file and echoed to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Heuristics
{
    class DAIHU1
    {
        public StreamWriter swg;
        private double sum;
        public int r;
        ReadSubmatrix hrs;
        double[,] hmatrix;
        public double[] qy;
        List<Rectangle> clonelist;
        int c;
        double bot;

        public DAIHU1(string Datafile)
        {
            swg = new StreamWriter("C:\\RunResults\\\\DAIHU1results.txt", true);
            swg.WriteLine(Datafile);
            hrs = new ReadSubmatrix(Datafile);
            hrs.RemoveRect();
            c = hrs.ListOfRectangles().Count;
            // This snapshot is taken before any subtraction; the loop after the main loop copies
            // it back so hrs ends with the starting intensities.
            hmatrix = (double[,])hrs.myMatrix().Clone();


            // qy is indexed by position in this list, which is taken after the first RemoveRect.
            // Each pick is therefore matched back to it by its four corner fields rather than by
            // rem.
            clonelist = new List<Rectangle>(hrs.ListOfRectangles());
            qy = new double[hrs.ListOfRectangles().Count];
            for (int p = 0; p < hrs.rownum; p++)
            {
                for (int q = 0; q < hrs.colnum; q++)
                {
                    sum += hrs.myMatrix()[p, q];
                }
            }
            for (int j = 0; j < hrs.ListOfRectangles().Count; j++)
            {
                qy[j] = 0;
            }

            int rem = hrs.FindMaxSize();
            bot = 0;

            while (sum > 0.01)
            {

                for (int x = hrs.ListOfRectangles()[rem].xi; x <= hrs.ListOfRectangles()[rem].xf; x++)
                {
                    for (int y = hrs.ListOfRectangles()[rem].yi; y <= hrs.ListOfRectangles()[rem].yf; y++)
                    {
                        hrs.myMatrix()[x, y] = hrs.myMatrix()[x, y] - hrs.ListOfRectangles()[rem].minofrect;
                    }
                }
                // Taking minofrect off every one of the rectangle's size cells lowers the total by
                // exactly indexofrect. For a 2 by 3 rectangle with minimum 4, sum falls by 24.
                sum -= hrs.ListOfRectangles()[rem].indexofrect;
                bot += hrs.ListOfRectangles()[rem].minofrect;
                int tempxi = hrs.ListOfRectangles().ElementAt(rem).xi;
                int tempxf = hrs.ListOfRectangles().ElementAt(rem).xf;
                int tempyi = hrs.ListOfRectangles().ElementAt(rem).yi;
                int tempyf = hrs.ListOfRectangles().ElementAt(rem).yf;
                for (int p = 0; p < clonelist.Count; p++)
                {
                    if (clonelist[p].xi == tempxi && clonelist[p].xf == tempxf && clonelist[p].yi == tempyi && clonelist[p].yf == tempyf)
                    {
                        qy[p] = 1;
                    }
                }
                hrs.Update();
                hrs.RemoveRect();

                rem = hrs.FindMaxSize();
                r++;
            }

            for (int x = 0; x < hrs.rownum; x++)
            {
                for (int y = 0; y < hrs.colnum; y++)
                {
                    hrs.myMatrix()[x, y] = hmatrix[x, y];
                }
            }

            for (int i = 0; i < c; i++)
            {
                swg.WriteLine("y({0}) = {1}", i, qy[i]);
            }

            swg.WriteLine("DAIHU1-cardinality: {0}", r);
            Console.WriteLine("DAIHU1-cardinality: {0}", r);
            swg.WriteLine("DAIHU1-beam_on_time: {0}", bot);
            Console.WriteLine("DAIHU1-beam_on_time: {0}", bot);
        }



    }


}
