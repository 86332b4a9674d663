/*
 * Loads a grid through ReadData and turns every axis-aligned block of cells into a Rectangle. It
 * then offers pruning, adjacency tests, selection by score, size or uniform value, and a refresh
 * of each rectangle's cached figures from the grid. The list is built once in the constructor and
 * only RemoveRect shrinks it, so every index returned refers to a position in the current list.
 * Update recomputes the cached figures after the grid changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace finalCode
{
    class ReadSubmatrix
    {
        private ReadData rdata;
        /// <summary>
        /// max, maxsize, LSI and minimum hold the latest results of the matching Find methods.
        /// </summary>
        public int rownum, colnum, max, maxsize, LSI, minimum;
        private double min, maxintensity;
        public double maxint;
        /// <summary>
        /// IsAdjacent sets adj1 for the vertical case and adj2 for the horizontal case; both are
        /// false when the rectangles don't touch.
        /// </summary>
        public bool adj1, adj2;
        private List<Rectangle> rectangles;

        /// <summary>
        /// initialize from data from class ReadData
        /// </summary>
        public ReadSubmatrix(string datafile)
        {
            rdata = new ReadData(datafile);
            rectangles = new List<Rectangle>();
            rownum = rdata.norow();
            colnum = rdata.nocol();

            // Takes every r1 <= r2 and c1 <= c2, so a 2 by 3 grid gives 3 * 6 = 18 rectangles. The
            // arguments land in Rectangle as xi, xf, yi, yf, making x the rows and y the columns.
            for (int r1 = 0; r1 < rownum; r1++)
            {
                for (int c1 = 0; c1 < colnum; c1++)
                {
                    for (int r2 = r1; r2 < rownum; r2++)
                    {
                        for (int c2 = c1; c2 < colnum; c2++)
                        {
                            Rectangle rect = new Rectangle(r1, r2, c1, c2, rdata);
                            rectangles.Add(rect);
                        }
                    }
                 }
            }
        }

        /// <summary>
        /// Drops every rectangle whose stored minimum is exactly zero, meaning it covered a zero
        /// cell when minofrect was last computed. i advances only when nothing was removed, because
        /// RemoveAt shifts the next item into slot i.
        /// </summary>
        public void RemoveRect()
        {
            for (int i = 0; i < rectangles.Count; )
            {
                if (rectangles.ElementAt(i).minofrect == 0d)
                {
                    rectangles.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// method to check whether two rectangles are adjacent to each other
        /// store results in adj1 and adj2
        /// </summary>
        /// <param name="i">
        /// rectangle number 1
        /// </param>
        /// <param name="j">
        /// rectangle number 2
        /// </param>
        public bool IsAdjacent(int i, int j)
        {
            //adjacent by column
            if (rectangles[i].yi == rectangles[j].yi && rectangles[i].yf == rectangles[j].yf && rectangles[j].xi - rectangles[i].xf == 1)
            {
                // Same column span, and j's first row comes right after i's last row, so j lies
                // directly below i. The test is one-way: with i and j swapped it gives false.
                adj1 = true;
                adj2 = false;
                return true;
            }
            //adjacent by row
            else if (rectangles[i].xi == rectangles[j].xi && rectangles[i].xf == rectangles[j].xf && rectangles[j].yi - rectangles[i].yf == 1)
            {
                // Same row span, and j starts in the column after i ends, so j lies directly to
                // the right of i.
                adj1 = false;
                adj2 = true;
                return true;
            }
            //not adjacent
            else
            {
                adj1 = false;
                adj2 = false;
                return false;
            }
        }

        /// <summary>
        /// method to find the index of highest value
        /// </summary>
        public int FindMax()
        {
            // Ties keep the earliest position. An empty list returns 0 without reading any
            // element.
            max = 0;
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles.ElementAt(i).indexofrect > rectangles.ElementAt(max).indexofrect)
                {
                    max = i;
                }
            }
            return max;
        }

        /// <summary>
        /// method to find the index of the largest size
        /// </summary>
        public int FindMaxSize()
        {
            // Largest cell count; ties keep the earliest, and an empty list gives 0.
            maxsize = 0;
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles.ElementAt(i).size > rectangles.ElementAt(maxsize).size)
                {
                    maxsize = i;
                }
            }
            return maxsize;
        }

        public double FindMaxIntensity()
        {
            // Starts at 0, so a grid with no positive value yields 0.
            maxint = 0;
            for (int i = 0; i < rownum; i++)
            {
                for (int j = 0; j < colnum; j++)
                {
                    if (myMatrix()[i, j] > maxint)
                    {
                        maxint = myMatrix()[i, j];
                    }
                }
            }
            return maxint;
        }
        /// <summary>
        /// method to find the index of lowest value
        /// </summary>
        public int FindMin()
        {
            // Smallest indexofrect; ties keep the earliest, and an empty list gives 0.
            minimum = 0;
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles.ElementAt(i).indexofrect < rectangles.ElementAt(minimum).indexofrect)
                {
                    minimum = i;
                }
            }
            return minimum;
        }

        /// <summary>
        /// method to find the submatrix with the largest size with the same intensity
        /// </summary>
        public int FindLargeSameIntensity()
        {
            // Starts from position 0 whether or not that rectangle qualifies. A later one replaces
            // it only if it has sameint and a strictly larger size, so with no qualifying
            // rectangle the result is 0.
            LSI = 0;
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles[i].sameint == true && rectangles[i].size > rectangles[LSI].size)
                {
                    LSI = i;
                }
            }
            return LSI;
        }

        //update for minimum, maximum, and submatrix
        public void Update()
        {
            // UpdateIndex reads minofrect, so it must follow UpdateMin, and UpdateSameIntensity
            // needs the new minimum and maximum. The latter reads size before UpdateIndex sets it,
            // which works because size depends only on the bounds.
            UpdateSbm();
            UpdateMin();
            UpdateMax();
            UpdateSameIntensity();
            UpdateIndex();
        }

        public void UpdateSbm()
        {
            // Writes into each rectangle's existing sbmofrect, which Rectangle sized to the block,
            // so the bounds must not change.
            for (int k = 0; k < rectangles.Count; k++)
            {
                int ii = 0; int jj = 0;
                for (int i = rectangles[k].xi; i <= rectangles[k].xf; i++)
                {
                    for (int j = rectangles[k].yi; j <= rectangles[k].yf; j++)
                    {
                        rectangles[k].sbmofrect[ii, jj] = myMatrix()[i, j];
                        jj++;
                    }
                    jj = 0;
                    ii++;
                }
            }
        }
        public void UpdateMin()
        {
            for (int k = 0; k < rectangles.Count; k++)
            {
                // Seeds with the top-left cell instead of a sentinel; every rectangle has at least
                // one cell.
                min = myMatrix()[rectangles[k].xi, rectangles[k].yi];
                for (int i = rectangles[k].xi; i <= rectangles[k].xf; i++)
                {
                    for (int j = rectangles[k].yi; j <= rectangles[k].yf; j++)
                    {
                        if (myMatrix()[i, j] < min)
                        {
                            min = myMatrix()[i, j];
                        }
                    }
                }
                rectangles[k].minofrect = min;
            }
        }
        public void UpdateIndex()
        {
            for (int k = 0; k < rectangles.Count; k++)
            {
                int row = rectangles.ElementAt(k).sbmofrect.GetLength(0);
                int col = rectangles.ElementAt(k).sbmofrect.GetLength(1);

                // Example: a 2 by 3 block with minimum 4 gets size 6 and indexofrect 24.
                rectangles[k].indexofrect = row * col * rectangles[k].minofrect;
                rectangles[k].size = row * col;
            }
        }
        public void UpdateMax()
        {
            for (int k = 0; k < rectangles.Count; k++)
            {
                maxintensity = myMatrix()[rectangles[k].xi, rectangles[k].yi];
                for (int i = rectangles[k].xi; i <= rectangles[k].xf; i++)
                {
                    for (int j = rectangles[k].yi; j <= rectangles[k].yf; j++)
                    {
                        if (myMatrix()[i, j] > maxintensity)
                        {
                            maxintensity = myMatrix()[i, j];
                        }
                    }
                }
                rectangles[k].maxofrect = maxintensity;
            }
        }

        public void UpdateSameIntensity()
        {
            for (int k = 0; k < rectangles.Count; k++)
            {
                // size > 1.1 means two or more cells, so a single cell never counts. Unlike
                // Rectangle.SameIntensity, this also clears the flag.
                if (rectangles[k].maxofrect == rectangles[k].minofrect && rectangles[k].size > 1.1)
                {
                    rectangles[k].sameint = true;
                }
                else
                {
                    rectangles[k].sameint = false;
                }
            }
        }

        public List<Rectangle> ListOfRectangles()
        {
            // Returns the live list itself, so changes made through it affect this object's later
            // Find results.
            return rectangles;
        }

        public double[,] myMatrix()
        {
            return rdata.mymat();
        }
    }
}
