/*
 * Finds, for each nonzero cell of a grid, candidate boxes by scanning left, right, up and down for
 * the first neighbour whose value is smaller than the cell's. It then keeps the distinct boxes for
 * each cell. FBBoxes copies the caller's grid into the ReadSubmatrix built from the data file and
 * takes a private clone in matrix. For each nonzero cell it calls CallBBoxFinder, RemoveBBoxes and
 * ConvertListToArrayList in that order. The four scans share matrix, the cell value x and the
 * bboxes and mb buffers. A scan that finds a smaller neighbour subtracts it from the current cell,
 * so the order of the scans changes later bounds, and every BBoxFinder restores the cell from x
 * before returning.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace finalCode
{
    class FindBBoxes
    {
        /// <summary>
        /// Built from the data file in the constructor. It supplies the grid size, the grid itself
        /// through myMatrix(), and the rectangle list pruned by RemoveRect.
        /// </summary>
        private ReadSubmatrix crs;
        /// <summary>
        /// One ArrayList of BoundingBox per cell, filled by FBBoxes; cells whose value is zero keep
        /// null.
        /// </summary>
        public ArrayList[,] matrixofBBoxList;
        /// <summary>
        /// Scratch list for the cell being processed: CallBBoxFinder fills it, RemoveBBoxes
        /// deduplicates it, and it is copied out and then cleared before the next cell.
        /// </summary>
        List<BoundingBox> bboxes = new List<BoundingBox>();
        /// <summary>
        /// Working grid read and modified by the four scans. Only the current cell is changed, and
        /// it is reset to x after each box.
        /// </summary>
        private double[,] matrix;
        /// <summary>
        /// Staging list whose clone is stored in matrixofBBoxList; it is cleared right after.
        /// </summary>
        ArrayList mb = new ArrayList();
        /// <summary>
        /// Latest results of right (a), up (b), left (c) and down (e). Each of those methods sets
        /// its field on every path before returning it.
        /// </summary>
        private int a, b, c, e;
        /// <summary>
        /// Value of the current cell before any scan, so each BBoxFinder can put the cell back
        /// after subtracting from it.
        /// </summary>
        private double x;
        /// <summary>
        /// Total number of distinct boxes over all nonzero cells in the last FBBoxes call.
        /// </summary>
        public int numb;

        /// <summary>
        /// Reading the data and enumerating rectangles happen here; matrixofBBoxList and numb stay
        /// empty until FBBoxes runs.
        /// </summary>
        public FindBBoxes(string df)
        {
            crs = new ReadSubmatrix(df);
            
        }

        /// <summary>
        /// mymat must be at least crs.rownum by crs.colnum, otherwise indexing throws; only that
        /// top-left part is read.
        /// </summary>
        public void FBBoxes(double[,] mymat)
        {
            for (int i = 0 ; i < crs.rownum; i++)
            {
                for (int j = 0; j < crs.colnum; j++)
                {
                    // This writes the caller's grid through myMatrix(). The copy below is taken
                    // after this loop, so it sees these values.
                    crs.myMatrix()[i,j] = mymat[i, j];
                }
            }
            // A fresh array on each call, so results of an earlier call are dropped.
            matrixofBBoxList = new ArrayList[crs.rownum, crs.colnum];
            matrix = new double[crs.rownum, crs.colnum];
            // This replaces the array allocated just above. The scan helpers write into matrix[m,n], so
            // they work on this copy and not on the array behind crs.
            matrix = (double[,])crs.myMatrix().Clone();
            // Prunes only crs's rectangle list, using each rectangle's stored minimum; matrix and
            // the boxes found below do not depend on it.
            crs.RemoveRect();
            
            numb = 0;
            for (int i = 0; i < crs.rownum; i++)
            {
                for (int j = 0; j < crs.colnum; j++)
                {
                    // Zero cells get no boxes and their matrixofBBoxList entry stays null.
                    if (matrix[i,j]!=0)
                    {
                        // Reads the same value the clone held for this cell, because only the
                        // clone is modified by the scans.
                        x = crs.myMatrix()[i, j];
                        // Deduplication must happen before counting and copying, and the two
                        // clears at the end keep each cell's boxes apart from the next cell's.
                        CallBBoxFinder(i, j);
                        RemoveBBoxes(bboxes);
                        numb += bboxes.Count;
                        ConvertListToArrayList(i, j);
                        // Stores a copy because mb is cleared on the next line; storing mb itself
                        // would leave every cell sharing one emptied list.
                        matrixofBBoxList[i, j] = (ArrayList)mb.Clone();
                        mb.Clear();
                        bboxes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Appends the boxes in bboxes to mb in list order.
        /// </summary>
        public void ConvertListToArrayList(int r, int s)
        {
            for (int i = 0; i < bboxes.Count; i++)
            {
                mb.Add(bboxes.ToArray()[i]);
            }
        }

        /// <summary>
        /// Keeps the first box of each equal (d, l, r, u) set and removes later ones in place. j
        /// advances only when nothing was removed, since RemoveAt shifts the next box into slot j.
        /// Example: A, B, A, A becomes A, B. An empty or one-box list is left unchanged.
        /// </summary>
        public void RemoveBBoxes(List<BoundingBox> list)
        {
            for (int i = 0; i < list.Count-1; i++)
            {
                for (int j = i+1; j < list.Count; )
                {
                    if (list[i].d == list[j].d && list[i].l == list[j].l && list[i].r == list[j].r && list[i].u == list[j].u)
                    {
                        list.RemoveAt(j);
                    }
                    else
                    {
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// Runs 24 finders, one for each ordering of the four scans (4! = 24). It appends to the
        /// shared bboxes without clearing it, so the caller clears it, and it returns that same
        /// list.
        /// </summary>
        public List<BoundingBox> CallBBoxFinder(int r, int s)
        {
            bboxes.Add(BBoxFinder1(r, s));
            bboxes.Add(BBoxFinder2(r, s));
            bboxes.Add(BBoxFinder3(r, s));
            bboxes.Add(BBoxFinder4(r, s));
            bboxes.Add(BBoxFinder5(r, s));
            bboxes.Add(BBoxFinder6(r, s));
            bboxes.Add(BBoxFinder7(r, s));
            bboxes.Add(BBoxFinder8(r, s));
            bboxes.Add(BBoxFinder9(r, s));
            bboxes.Add(BBoxFinder10(r, s));
            bboxes.Add(BBoxFinder11(r, s));
            bboxes.Add(BBoxFinder12(r, s));
            bboxes.Add(BBoxFinder13(r, s));
            bboxes.Add(BBoxFinder14(r, s));
            bboxes.Add(BBoxFinder15(r, s));
            bboxes.Add(BBoxFinder16(r, s));
            bboxes.Add(BBoxFinder17(r, s));
            bboxes.Add(BBoxFinder18(r, s));
            bboxes.Add(BBoxFinder19(r, s));
            bboxes.Add(BBoxFinder20(r, s));
            bboxes.Add(BBoxFinder21(r, s));
            bboxes.Add(BBoxFinder22(r, s));
            bboxes.Add(BBoxFinder23(r, s));
            bboxes.Add(BBoxFinder24(r, s));

            return bboxes;
        }
        /// <summary>
        /// Walks columns n-1 down to 0 for the first cell smaller than the current cell's present
        /// value. On a hit it subtracts that value from matrix[m,n] and returns the column. If no
        /// cell is smaller, or n is 0, it returns -1, one past the left edge. Example: row [3, 5,
        /// 2] with n = 1: 3 &lt; 5, so the cell becomes 2 and the result is 0.
        /// </summary>
        public int right(int m, int n)
        {
            if (n == 0)
            {
                a = -1;
            }
            else
            {
                for (int i = 1; i <= n; i++)
                {
                    if (matrix[m, n - i] < matrix[m, n])
                    {
                        matrix[m, n] = matrix[m, n] - matrix[m, n - i];
                        a = n - i;
                        break;
                    }
                    else
                    {
                        if (((n - i) - 0) == 0)
                        {
                            a = (n - i) - 1;
                            break;
                        }
                    }
                }
            }
            return a;
        }
        /// <summary>
        /// Mirror of right over columns n+1 up to colnum-1; it returns colnum when nothing is
        /// smaller or n is the last column. Example: row [3, 5, 2], n = 1. Run after right, the
        /// cell is 2, and 2 is not smaller, so the result is 3. Run first, 2 &lt; 5 gives 2 and
        /// leaves the cell at 3, and right then returns -1.
        /// </summary>
        public int left(int m, int n)
        {
            if (n == crs.colnum-1)
            {
                c = crs.colnum;
            }
            else
            {
                // The loop reaches i = colnum-1-n, which is the last column, so the else branch
                // always ends the scan if no hit came first.
                for (int i = 1; i < (crs.colnum - 1) - n + 1; i++)
                {
                    if (matrix[m, n + i] < matrix[m, n])
                    {
                        matrix[m, n] = matrix[m, n] - matrix[m, n + i];
                        c = n + i;
                        break;
                    }
                    else
                    {
                        if ((n + i) == crs.colnum - 1)
                        {
                            c = (n + i) + 1;
                            break;
                        }
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// Same as right but over the rows above m; it returns -1 when none is smaller or m is 0.
        /// </summary>
        public int up(int m, int n)
        {
            if (m == 0)
            {
                b = -1;
            }
            else
            {
                for (int i = 1; i <= m; i++)
                {
                    if (matrix[m - i, n] < matrix[m, n])
                    {
                        matrix[m, n] = matrix[m, n] - matrix[m - i, n];
                        b = m - i;
                        break;
                    }
                    else
                    {
                        if (((m - i) - 0) == 0)
                        {
                            b = (m - i) - 1;
                            break;
                        }
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Same as left but over the rows below m; it returns rownum when none is smaller or m is
        /// the last row.
        /// </summary>
        public int down(int m, int n)
        {
            if (m == crs.rownum-1)
            {
                e = crs.rownum;
            }
            else
            {
                for (int i = 1; i < (crs.rownum - 1) - m + 1; i++)
                {
                    if (matrix[m + i, n] < matrix[m, n])
                    {
                        matrix[m, n] = matrix[m, n] - matrix[m + i, n];
                        e = m + i;
                        break;
                    }
                    else
                    {
                        if ((m + i) == crs.rownum - 1)
                        {
                            e = (m + i) + 1;
                            break;
                        }
                    }
                }
            }
            return e;
        }

        /// <summary>
        /// Runs the scans in the order right, up, left, down. Each scan sees the cell as reduced by
        /// the ones before it. The four bounds go into the box, then the cell is reset. BBoxFinder2
        /// to 24 differ only in this order.
        /// </summary>
        public BoundingBox BBoxFinder1(int m, int n) 
        {
            int r = right(m, n);
            int u = up(m, n);
            int l = left(m, n);
            int d = down(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            // Needed beyond this finder too: later cells' scans read this cell as a neighbour, so
            // a reduced value left here would change their boxes.
            matrix[m, n] = x;
            return box;
        }

        public BoundingBox BBoxFinder2(int m, int n)
        {
            int r = right(m, n);
            int u = up(m, n);
            int d = down(m, n);
            int l = left(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }

        public BoundingBox BBoxFinder3(int m, int n)
        {
            int r = right(m, n);
            int l = left(m, n);
            int u = up(m, n);
            int d = down(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder4(int m, int n)
        {
            int r = right(m, n);
            int l = left(m, n);
            int d = down(m, n);
            int u = up(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder5(int m, int n)
        {
            int r = right(m, n);
            int d = down(m, n);
            int u = up(m, n);
            int l = left(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder6(int m, int n)
        {
            int r = right(m, n);
            int d = down(m, n);
            int l = left(m, n);
            int u = up(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        /// <summary>
        /// BBoxFinder7 to 12 start with up, so the bound above is always taken against the cell's
        /// full value.
        /// </summary>
        public BoundingBox BBoxFinder7(int m, int n)
        {
            int u = up(m, n);
            int r = right(m, n);
            int l = left(m, n);
            int d = down(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder8(int m, int n)
        {
            int u = up(m, n);
            int r = right(m, n);
            int d = down(m, n);
            int l = left(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder9(int m, int n)
        {
            int u = up(m, n);
            int l = left(m, n);
            int r = right(m, n);
            int d = down(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder10(int m, int n)
        {
            int u = up(m, n);
            int l = left(m, n);
            int d = down(m, n);
            int r = right(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder11(int m, int n)
        {
            int u = up(m, n);
            int d = down(m, n);
            int r = right(m, n);
            int l = left(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder12(int m, int n)
        {
            int u = up(m, n);
            int d = down(m, n);
            int l = left(m, n);
            int r = right(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        /// <summary>
        /// BBoxFinder13 to 18 start with left, so the bound on the right is taken against the full
        /// value.
        /// </summary>
        public BoundingBox BBoxFinder13(int m, int n)
        {
            int l = left(m, n);
            int r = right(m, n);
            int u = up(m, n);
            int d = down(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder14(int m, int n)
        {
            int l = left(m, n);
            int r = right(m, n);
            int d = down(m, n);
            int u = up(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder15(int m, int n)
        {
            int l = left(m, n);
            int u = up(m, n);
            int r = right(m, n);
            int d = down(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder16(int m, int n)
        {
            int l = left(m, n);
            int u = up(m, n);
            int d = down(m, n);
            int r = right(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder17(int m, int n)
        {
            int l = left(m, n);
            int d = down(m, n);
            int r = right(m, n);
            int u = up(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }

        public BoundingBox BBoxFinder18(int m, int n)
        {
            int l = left(m, n);
            int d = down(m, n);
            int u = up(m, n);
            int r = right(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        /// <summary>
        /// BBoxFinder19 to 24 start with down, so the bound below is taken against the full value.
        /// </summary>
        public BoundingBox BBoxFinder19(int m, int n)
        {
            int d = down(m, n);
            int r = right(m, n);
            int u = up(m, n);
            int l = left(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder20(int m, int n)
        {
            int d = down(m, n);
            int r = right(m, n);
            int l = left(m, n);
            int u = up(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder21(int m, int n)
        {
            int d = down(m, n);
            int u = up(m, n);
            int r = right(m, n);
            int l = left(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder22(int m, int n)
        {
            int d = down(m, n);
            int u = up(m, n);
            int l = left(m, n);
            int r = right(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        public BoundingBox BBoxFinder23(int m, int n)
        {
            int d = down(m, n);
            int l = left(m, n);
            int r = right(m, n);
            int u = up(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
        /// <summary>
        /// Here right runs last, so the low-column bound uses whatever value remains after the
        /// other three subtractions.
        /// </summary>
        public BoundingBox BBoxFinder24(int m, int n)
        {
            int d = down(m, n);
            int l = left(m, n);
            int u = up(m, n);
            int r = right(m, n);

            BoundingBox box = new BoundingBox(r, l, u, d);
            matrix[m, n] = x;
            return box;
        }
    }
}
