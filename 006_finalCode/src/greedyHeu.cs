/*
 * Runs a greedy decomposition of a matrix read through ReadSubmatrix, repeatedly taking the
 * rectangle at the index FindMax returns and lowering every cell inside it by that rectangle's
 * minofrect, until the running total sum is at most 0.01. qy marks which rectangles of the
 * starting list were chosen, r counts the rounds and bot adds up the subtracted minima. When the
 * loop ends, the matrix and rectangle list held by hrs are put back from snapshots taken
 * beforehand, so callers see the original data alongside these results.
 */
using System.Collections.Generic;
using System.Linq;

namespace finalCode
{
    class greedyHeu
    {
        private double sum;
        public int r;
        private ReadSubmatrix hrs;
        private double[,] hmatrix;
        public double[] qy;
        private List<Rectangle> clonelist;
        int c;
        double bot;
        public greedyHeu(string Datafile)
        {
            hrs = new ReadSubmatrix(Datafile); // Read submatrix in the function ReadSubmatrix
            
            hrs.RemoveRect();
            
            c = hrs.ListOfRectangles().Count;
            // The loop writes into hrs.myMatrix(), and this copy is what restores those values at
            // the end.
            hmatrix = ((double[,])hrs.myMatrix().Clone());
            clonelist = new List<Rectangle>();
            // Each rectangle is cloned so that qy's indexes refer to this starting list, whatever
            // happens to the list in hrs during the loop.
            for (int z = 0; z < hrs.ListOfRectangles().Count; z++)
            {
                clonelist.Add(hrs.ListOfRectangles()[z].Clone());
            }
            
            qy = new double[hrs.ListOfRectangles().Count];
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
           
            int max = hrs.FindMax();
            bot = 0;
            while (sum > 0.01)
            {
                for (int i = hrs.ListOfRectangles()[max].xi; i <= hrs.ListOfRectangles()[max].xf; i++)
                {
                    for (int j = hrs.ListOfRectangles()[max].yi; j <= hrs.ListOfRectangles()[max].yf; j++)
                    {
                        hrs.myMatrix()[i, j] = hrs.myMatrix()[i, j] - hrs.ListOfRectangles()[max].minofrect;
                    }
                }
                // Example: a total of 10 and a chosen rectangle whose indexofrect is 6 leave sum
                // at 4, so another round runs.
                sum = sum - hrs.ListOfRectangles()[max].indexofrect;

                bot = bot + hrs.ListOfRectangles()[max].minofrect;
                int xi = hrs.ListOfRectangles().ElementAt(max).xi;
                int xf = hrs.ListOfRectangles().ElementAt(max).xf;
                int yi = hrs.ListOfRectangles().ElementAt(max).yi;
                int yf = hrs.ListOfRectangles().ElementAt(max).yf;
                for(int i = 0; i < clonelist.Count; i++)
                {
                    // Matching is by corner coordinates rather than by index, because the list in
                    // hrs may no longer line up with clonelist; every entry with these bounds is
                    // set to 1.
                    if (clonelist[i].xi == xi && clonelist[i].xf == xf && clonelist[i].yi == yi && clonelist[i].yf == yf)
                    { 
                        qy[i] = 1;
                    }
                }
                hrs.Update();
                
                hrs.RemoveRect();
                max = hrs.FindMax();
               
                r++;
                
            }
           
            // The greedy edits are undone here, so hrs holds the starting matrix again.
            for (int i = 0; i < hrs.rownum; i++)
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
    }
}
