/*
 * Breaks the matrix read by ReadSubmatrix into rectangles, choosing each round's rectangle by
 * trial. Each rectangle whose maxofrect is within 0.1 of the current FindMaxIntensity value is
 * applied tentatively, hrs is refreshed with Update and RemoveRect, and ComputeBlocks scores what
 * is left. The matrix and rectangle list are then restored from rmatrix and clist. The lowest
 * score wins, ties go to the larger rectangle, and the winner is subtracted for real. As in
 * DAIHU1, rounds run until the cell total is at most 0.01, qy flags picks, r counts rounds and bot
 * sums the subtracted minima.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;


namespace Heuristics
{
    class DAIHU2
    {




        public StreamWriter swg;
        private double sum;
        public int r;
        ReadSubmatrix hrs;
        double[,] hmatrix;
        double[,] rmatrix;
        public double[] qy;
        List<Rectangle> clonelist;
        List<Rectangle> clist;
        int c;
        int brem;
        int lsr;
        int bcount;
        double bot;

        public DAIHU2(string Datafile)
        {
            swg = new StreamWriter("C:\\RunResults\\\\DAIHU2results.txt", true);
            swg.WriteLine(Datafile);
            hrs = new ReadSubmatrix(Datafile);
            hrs.RemoveRect();
            c = hrs.ListOfRectangles().Count;
            hmatrix = (double[,])hrs.myMatrix().Clone();

            clist = new List<Rectangle>();
            clonelist = new List<Rectangle>();
            // Each entry is cloned, so the rectangles that qy matches against are separate objects
            // from those hrs goes on working with.
            for (int i = 0; i < hrs.ListOfRectangles().Count; i++)
            {
                clonelist.Add(hrs.ListOfRectangles()[i].Clone());
            }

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
            bot = 0;
            double maxint = hrs.FindMaxIntensity();
            while (sum > 0.01)
            {
                // Starting bv at Int32.MaxValue makes the first qualifying candidate win the
                // comparison below.
                int bv = Int32.MaxValue;
                // These are per-round snapshots: rmatrix holds the cell values and clist holds
                // clones of the rectangles, and both are used to undo each trial.
                rmatrix = (double[,])hrs.myMatrix().Clone();
                clist.Clear();
                for (int k = 0; k < hrs.ListOfRectangles().Count; k++)
                {
                    clist.Add(hrs.ListOfRectangles()[k].Clone());
                }

                for (int i = 0; i < hrs.ListOfRectangles().Count; i++)
                {
                    // Only rectangles reaching within 0.1 of the current peak are tried. With
                    // maxint 8, a maxofrect of 7.95 qualifies and one of 7.8 does not.
                    if (hrs.ListOfRectangles()[i].maxofrect >= maxint - 0.1)
                    {
                        for (int m = hrs.ListOfRectangles()[i].xi; m <= hrs.ListOfRectangles()[i].xf; m++)
                        {
                            for (int n = hrs.ListOfRectangles()[i].yi; n <= hrs.ListOfRectangles()[i].yf; n++)
                            {
                                hrs.myMatrix()[m, n] = hrs.myMatrix()[m, n] - hrs.ListOfRectangles()[i].minofrect;
                            }
                        }
                        hrs.Update();
                        hrs.RemoveRect();
                        // The score is taken on the state left after the trial subtraction, Update
                        // and RemoveRect, so it reflects what would remain if rectangle i were
                        // picked.
                        int blockvalue = ComputeBlocks(hrs.myMatrix());
                        if (blockvalue < bv)
                        {
                            brem = i;
                            bv = blockvalue;
                        }
                        else if (blockvalue == bv)
                        {
                            // Ties compare the pre-trial sizes held in clist. Only a strictly
                            // larger size replaces the current best, so among equal sizes the
                            // earliest index stays.
                            if (clist[i].size > clist[brem].size)
                            {
                                brem = i;
                                bv = blockvalue;
                            }
                        }
                        // This undoes the trial: every cell is copied back from rmatrix and the
                        // list is rebuilt from fresh clones of clist. Index i and the later
                        // candidates then refer to the same rectangles as before the trial.
                        for (int m = 0; m < hrs.rownum; m++)
                        {
                            for (int n = 0; n < hrs.colnum; n++)
                            {
                                hrs.myMatrix()[m, n] = rmatrix[m, n];
                            }
                        }
                        hrs.ListOfRectangles().Clear();
                        for (int j = 0; j < clist.Count; j++)
                        {
                            hrs.ListOfRectangles().Add(clist[j].Clone());
                        }
                    }

                }

                for (int x = hrs.ListOfRectangles()[brem].xi; x <= hrs.ListOfRectangles()[brem].xf; x++)
                {
                    for (int y = hrs.ListOfRectangles()[brem].yi; y <= hrs.ListOfRectangles()[brem].yf; y++)
                    {
                        hrs.myMatrix()[x, y] = hrs.myMatrix()[x, y] - hrs.ListOfRectangles()[brem].minofrect;
                    }
                }

                sum -= hrs.ListOfRectangles()[brem].indexofrect;
                bot += hrs.ListOfRectangles()[brem].minofrect;
                int tempxi = hrs.ListOfRectangles().ElementAt(brem).xi;
                int tempxf = hrs.ListOfRectangles().ElementAt(brem).xf;
                int tempyi = hrs.ListOfRectangles().ElementAt(brem).yi;
                int tempyf = hrs.ListOfRectangles().ElementAt(brem).yf;
                for (int p = 0; p < clonelist.Count; p++)
                {
                    if (clonelist[p].xi == tempxi && clonelist[p].xf == tempxf && clonelist[p].yi == tempyi && clonelist[p].yf == tempyf)
                    {
                        qy[p] = 1;
                    }
                }

                hrs.Update();
                hrs.RemoveRect();
                // The peak is recomputed after the real subtraction because the next round's
                // candidate filter is measured against it.
                maxint = hrs.FindMaxIntensity();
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

            swg.WriteLine("DAIHU2-cardinality: {0}", r);
            Console.WriteLine("DAIHU2-cardinality: {0}", r);
            swg.WriteLine("DAIHU2-beam_on_time: {0}", bot);
            Console.WriteLine("DAIHU2-beam_on_time: {0}", bot);
        }

        /// <summary>
        /// Scores a matrix state as the number of uniform pieces peeled off plus the cells still
        /// nonzero. While FindLargeSameIntensity returns a nonzero index, that rectangle's
        /// minofrect is subtracted from its cells in rmat, bcount rises by one, and hrs is
        /// refreshed. Each leftover nonzero cell then adds one more, so two peeled rectangles and
        /// three remaining nonzero cells give 5. The caller passes hrs.myMatrix() and restores it
        /// afterwards. bcount and lsr are fields that are reset on every call.
        /// </summary>
        public int ComputeBlocks(double[,] rmat)
        {

            bcount = 0;
            lsr = hrs.FindLargeSameIntensity();

            while (lsr != 0)
            {
                for (int x = hrs.ListOfRectangles()[lsr].xi; x <= hrs.ListOfRectangles()[lsr].xf; x++)
                {
                    for (int y = hrs.ListOfRectangles()[lsr].yi; y <= hrs.ListOfRectangles()[lsr].yf; y++)
                    {
                        rmat[x, y] = rmat[x, y] - hrs.ListOfRectangles()[lsr].minofrect;
                    }
                }
                bcount++;
                hrs.Update();
                hrs.RemoveRect();
                lsr = hrs.FindLargeSameIntensity();
            }


            for (int i = 0; i < hrs.rownum; i++)
            {
                for (int j = 0; j < hrs.colnum; j++)
                {
                    if (rmat[i, j] != 0) bcount++;
                }
            }
            return bcount;
        }

    }


}
