/*
 * Builds a 0/1 selection qy over a ReadSubmatrix's rectangles with a greedy loop. Each round,
 * every rectangle whose maxofrect is within 0.1 of the current maximum intensity is subtracted
 * from the matrix on trial and scored by ComputeBlocks, and the state is then restored. The
 * rectangle with the fewest blocks, with larger size breaking ties, is then subtracted for real.
 * The loop stops once the running sum is 0.01 or less; r counts the rounds and bot adds up the
 * chosen minofrect values. Finally the matrix and list are put back as they were before the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace finalCode
{
    class daihu2
    {
        private double sum;
        public int r;
        private ReadSubmatrix hrs;
        private double[,] hmatrix;
        private double[,] rmatrix;
        public double[] qy;
        private List<Rectangle> clonelist;
        private List<Rectangle> clist;
        private int c;
        private int brem;
        private int lsr;
        double bot;
        private int bcount;

        public daihu2(string Datafile)
        {
            hrs = new ReadSubmatrix(Datafile);
            hrs.RemoveRect();
            c = hrs.ListOfRectangles().Count;
            // hmatrix and clonelist keep the state from before the loop. clonelist also fixes the
            // positions that qy refers to, since the live list is cleared and refilled during the
            // rounds.
            hmatrix = (double[,])hrs.myMatrix().Clone();

            clist = new List<Rectangle>();
            clonelist = new List<Rectangle>();
            for (int i = 0; i < hrs.ListOfRectangles().Count; i++)
            {
                clonelist.Add(hrs.ListOfRectangles()[i].Clone());
            }

            qy = new double[hrs.ListOfRectangles().Count];

            // sum starts as the total of all cells. After that it only drops by the chosen
            // rectangle's indexofrect each round and is never recomputed from the matrix.
            for (int i = 0; i < hrs.rownum; i++)
            {
                for (int j = 0; j < hrs.colnum; j++)
                {
                    sum += hrs.myMatrix()[i, j];
                }
            }

            for (int i = 0; i < hrs.ListOfRectangles().Count; i++)
            {
                qy[i] = 0;
            }

            double value;
            bot = 0;

            value = hrs.FindMaxIntensity();

            while (sum > 0.01)
            {
                int bv = Int32.MaxValue;
                // rmatrix and clist snapshot the matrix and list at the start of the round, so
                // every trial begins from the same state.
                rmatrix = (double[,])hrs.myMatrix().Clone();

                clist.Clear();                                          //cleaning the list...

                for (int i = 0; i < hrs.ListOfRectangles().Count; i++)
                {
                    clist.Add(hrs.ListOfRectangles()[i].Clone());
                }

                for (int i = 0; i < hrs.ListOfRectangles().Count; i++)
                {                                                        //after finding the max intensity, check all the rectangle list with this value(list)

                    // For a maximum of 5.0, a rectangle with maxofrect 4.95 qualifies and one with
                    // 4.85 does not.
                    if (hrs.ListOfRectangles()[i].maxofrect >= value - 0.1)
                    {
                        for (int j = hrs.ListOfRectangles()[i].xi; j <= hrs.ListOfRectangles()[i].xf; j++)
                        {
                            for (int k = hrs.ListOfRectangles()[i].yi; k <= hrs.ListOfRectangles()[i].yf; k++)
                            {
                                hrs.myMatrix()[j, k] = hrs.myMatrix()[j, k] - hrs.ListOfRectangles()[i].minofrect;
                            }
                        }
                        hrs.Update();
                        hrs.RemoveRect();
                        int blockvalue;                                                                  //in the list the find the blocks using "myMatrix" func...

                        blockvalue = ComputeBlocks(hrs.myMatrix());

                        // Strictly fewer blocks wins. With equal counts the larger clist size
                        // wins, so with sizes 6 and 9 at 3 blocks each the size-9 rectangle is
                        // kept.
                        if (blockvalue < bv)                                                             //find the least blocks(lIst)
                        {
                            brem = i;
                            bv = blockvalue;
                        }
                        else if (blockvalue == bv)
                        {
                            if (clist[i].size > clist[brem].size)                                    //if there is more than one (block(list)) with the same number
                            {                                                                        //of blocks, choose the one with the larges (size)
                                brem = i;
                                bv = blockvalue;
                            }
                        }
                        // The trial and ComputeBlocks wrote into the array that hrs.myMatrix()
                        // returns, so the matrix and the list are restored from the snapshots
                        // before the next candidate.
                        for (int j = 0; j < hrs.rownum; j++)
                        {
                            for (int k = 0; k < hrs.colnum; k++)
                            {
                                hrs.myMatrix()[j, k] = rmatrix[j, k];
                            }
                        }
                        hrs.ListOfRectangles().Clear();
                        for (int j = 0; j < clist.Count; j++)
                        {
                            hrs.ListOfRectangles().Add(clist[j].Clone());
                        }
                    }
                }
                // brem indexes the restored list, which matches clist, so the chosen rectangle is
                // subtracted at its position from before the trials.
                for (int j = hrs.ListOfRectangles()[brem].xi; j <= hrs.ListOfRectangles()[brem].xf; j++)          //in the clonematrix...
                {
                    for (int k = hrs.ListOfRectangles()[brem].yi; k <= hrs.ListOfRectangles()[brem].yf; k++)
                    {
                        hrs.myMatrix()[j, k] = hrs.myMatrix()[j, k] - hrs.ListOfRectangles()[brem].minofrect;
                    }
                }

                sum = sum - hrs.ListOfRectangles()[brem].indexofrect;
                bot = bot + hrs.ListOfRectangles()[brem].minofrect;
                int xi = hrs.ListOfRectangles().ElementAt(brem).xi;
                int xf = hrs.ListOfRectangles().ElementAt(brem).xf;
                int yi = hrs.ListOfRectangles().ElementAt(brem).yi;
                int yf = hrs.ListOfRectangles().ElementAt(brem).yf;
                // The chosen rectangle is matched in clonelist by its four coordinates, because
                // live positions shift. Every entry with those coordinates gets qy = 1.
                for (int i = 0; i < clonelist.Count; i++)
                {
                    if (clonelist[i].xi == xi && clonelist[i].xf == xf && clonelist[i].yi == yi
                        && clonelist[i].yf == yf)
                    {
                        qy[i] = 1;
                    }
                }

                hrs.Update();
                hrs.RemoveRect();
                value = hrs.FindMaxIntensity();
                r = r + 1;
            }
            for (int i = 0; i < hrs.rownum; i++)                            //After all computations...
            {
                for (int j = 0; j < hrs.colnum; j++)
                {
                    hrs.myMatrix()[i, j] = hmatrix[i, j];
                }
            }

            hrs.ListOfRectangles().Clear();
            for (int i = 0; i < clonelist.Count; i++)
            {
                hrs.ListOfRectangles().Add(clonelist[i].Clone());
            }
        }

        /// <summary>
        /// Repeatedly subtracts the rectangle that FindLargeSameIntensity returns, counting one
        /// block each time, until that call returns 0. It then adds one block for each cell of rmat
        /// that is still nonzero, so two subtractions that leave three nonzero cells give 5. The
        /// caller passes hrs.myMatrix(), so the subtractions land in that array, and the caller
        /// restores it afterwards.
        /// </summary>
        public int ComputeBlocks(double[,] rmat)
        {
            bcount = 0;
            lsr = hrs.FindLargeSameIntensity();
            while (lsr != 0)
            {
                for (int j = hrs.ListOfRectangles()[lsr].xi; j <= hrs.ListOfRectangles()[lsr].xf; j++)
                {
                    for (int k = hrs.ListOfRectangles()[lsr].yi; k <= hrs.ListOfRectangles()[lsr].yf; k++)
                    {
                        rmat[j, k] = rmat[j, k] - hrs.ListOfRectangles()[lsr].minofrect;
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
                    if (rmat[i, j] != 0)
                    {
                        bcount++;
                    }
                }
            }
            return bcount;
        }
    }
}
