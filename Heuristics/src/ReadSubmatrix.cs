/*
 * Enumerates every axis-aligned sub-rectangle of the matrix read by ReadData and keeps
 * per-rectangle statistics for the heuristics: minimum, maximum, area, area times minimum, and
 * whether all cells are equal. Update recomputes these from the current matrix after a caller
 * edits it. RemoveRect drops rectangles whose minimum has reached zero, and the Find methods scan
 * the list for the index of an extreme value. The list is returned by reference, so callers see
 * each removal and update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Heuristics
{
    class ReadSubmatrix
    {
        private ReadData rdata;
        public int rownum;
        public int colnum;
        public int max;
        public int maxsize;
        public double maxint;
        public int minimum;
        public int LSI;
        List<Rectangle> rectangles;
        double min, maxintensity;
        public bool adj1, adj2;

        /// <summary>
        /// Builds one rectangle for each pairing of a row range i..k with a column range j..l,
        /// where no range starts past its end. A 2x2 matrix yields 3 row ranges times 3 column
        /// ranges, so 9 rectangles.
        /// </summary>
        public ReadSubmatrix(string datafile)
        {
            rdata = new ReadData(datafile);
            rectangles = new List<Rectangle>();
            rownum = rdata.norow();
            colnum = rdata.nocol();
            for (int i = 0; i < rownum; i++)
            {
                for (int j = 0; j < colnum; j++)
                {
                    for (int k = i; k < rownum; k++)
                    {
                        for (int l = j; l < colnum; l++)
                        {
                            Rectangle r = new Rectangle(i, k, j, l, rdata);
                            rectangles.Add(r);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes in place and advances i only when the rectangle stays, so the element that
        /// slides into slot i is checked too.
        /// </summary>
        public void RemoveRect()
        {
            int i = 0;
            while (i < rectangles.Count)
            {
                if (rectangles.ElementAt(i).minofrect == 0)
                    rectangles.RemoveAt(i);
                else
                    i = i + 1;
            }
        }

        /// <summary>
        /// True when rectangle j starts one row past where i ends over the same column span (adj1),
        /// or one column past over the same row span (adj2). The test is one-directional, so
        /// swapping i and j can change the answer.
        /// </summary>
        public bool IsAdjacent(int i, int j)
        {
            if (rectangles[i].yi == rectangles[j].yi && rectangles[i].yf == rectangles[j].yf && rectangles[j].xi - rectangles[i].xf == 1)
            {
                adj1 = true;
                adj2 = false;
                return true;
            }
            else if (rectangles[i].xi == rectangles[j].xi && rectangles[i].xf == rectangles[j].xf && rectangles[j].yi - rectangles[i].yf == 1)
            {
                adj1 = false;
                adj2 = true;
                return true;
            }
            else
            {
                adj1 = false;
                adj2 = false;
                return false;
            }
        }

        /// <summary>
        /// Returns the first index holding the largest indexofrect, because a tie needs a strict
        /// increase to replace it; an empty list gives 0.
        /// </summary>
        public int FindMax()
        {
            max = 0;
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles.ElementAt(i).indexofrect > rectangles.ElementAt(max).indexofrect)
                    max = i;
            }
            return max;
        }

        public int FindMaxSize()
        {
            maxsize = 0;
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles.ElementAt(i).size > rectangles.ElementAt(maxsize).size)
                    maxsize = i;
            }
            return maxsize;
        }

        /// <summary>
        /// Starts from 0, so it returns 0 when no cell is positive.
        /// </summary>
        public double FindMaxIntensity()
        {
            maxint = 0;
            for (int i = 0; i < rownum; i++)
            {
                for (int j = 0; j < colnum; j++)
                {
                    if (this.myMatrix()[i, j] > maxint)
                    {
                        maxint = this.myMatrix()[i, j];
                    }
                }
            }
            return maxint;
        }

        public int FindMin()
        {
            minimum = 0;
            for (int i = 0; i < rectangles.Count; i++)
            {
                if (rectangles.ElementAt(i).indexofrect < rectangles.ElementAt(minimum).indexofrect)
                    minimum = i;
            }
            return minimum;
        }

        /// <summary>
        /// LSI starts at 0 whether or not rectangle 0 has sameint set, so 0 is returned when no
        /// equal-valued rectangle is larger than it.
        /// </summary>
        public int FindLargeSameIntensity()
        {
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

        /// <summary>
        /// Order matters: UpdateSameIntensity compares the fresh min and max, and UpdateIndex
        /// multiplies by the fresh minimum.
        /// </summary>
        public void Update()
        {
            this.UpdateSbm();
            this.UpdateMin();
            this.UpdateMax();
            this.UpdateSameIntensity();
            this.UpdateIndex();
        }

        /// <summary>
        /// Copies each rectangle's cells into its sbmofrect, with p and q as offsets from the
        /// rectangle's corner; q resets at each new row.
        /// </summary>
        public void UpdateSbm()
        {
            for (int k = 0; k < rectangles.Count; k++)
            {
                int p = 0; int q = 0;
                for (int i = rectangles[k].xi; i <= rectangles[k].xf; i++)
                {
                    for (int j = rectangles[k].yi; j <= rectangles[k].yf; j++)
                    {
                        rectangles[k].sbmofrect[p, q] = this.myMatrix()[i, j];
                        q = q + 1;
                    }
                    q = 0;
                    p = p + 1;
                }
            }
        }

        public void UpdateMin()
        {
            for (int k = 0; k < rectangles.Count; k++)
            {
                // Seeds the minimum with the rectangle's top-left cell, so no sentinel value is
                // needed.
                min = this.myMatrix()[rectangles[k].xi, rectangles[k].yi];
                for (int i = rectangles[k].xi; i <= rectangles[k].xf; i++)
                {
                    for (int j = rectangles[k].yi; j <= rectangles[k].yf; j++)
                    {
                        if (this.myMatrix()[i, j] < min)
                            min = this.myMatrix()[i, j];
                    }
                }
                rectangles[k].minofrect = min;
            }
        }

        public void UpdateIndex()
        {
            for (int k = 0; k < rectangles.Count; k++)
            {
                // Area comes from the stored submatrix dimensions: a 2x3 block with minimum 4 gets
                // size 6 and indexofrect 24.
                int row = rectangles.ElementAt(k).sbmofrect.GetLength(0);
                int col = rectangles.ElementAt(k).sbmofrect.GetLength(1);
                rectangles[k].indexofrect = row * col * rectangles[k].minofrect;
                rectangles[k].size = row * col;
            }
        }

        public void UpdateMax()
        {
            for (int k = 0; k < rectangles.Count; k++)
            {
                maxintensity = this.myMatrix()[rectangles[k].xi, rectangles[k].yi];
                for (int i = rectangles[k].xi; i <= rectangles[k].xf; i++)
                {
                    for (int j = rectangles[k].yi; j <= rectangles[k].yf; j++)
                    {
                        if (this.myMatrix()[i, j] > maxintensity)
                            maxintensity = this.myMatrix()[i, j];
                    }
                }
                rectangles[k].maxofrect = maxintensity;
            }
        }

        public void UpdateSameIntensity()
        {
            for (int k = 0; k < rectangles.Count; k++)
            {
                // A size above 1.1 means at least two cells, so single cells are never marked as
                // equal-valued.
                if (rectangles[k].maxofrect == rectangles[k].minofrect && rectangles[k].size > 1.1)
                {
                    rectangles[k].sameint = true;
                }
                else
                    rectangles[k].sameint = false;
            }
        }

        public List<Rectangle> ListOfRectangles()
        {
            return rectangles;
        }

        public double[,] myMatrix()
        {
            return rdata.mymat();
        }
    }
}
