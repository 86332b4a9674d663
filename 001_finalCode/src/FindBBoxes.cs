/*
 * For every nonzero cell of a matrix, builds a set of boxes by scanning from the cell in four
 * directions until a strictly smaller value stops each scan. FBBoxes copies the input into crs,
 * takes its own working copy in matrix, and for each nonzero cell runs all 24 orders of the four
 * scans (BBoxFinder1 to BBoxFinder24). The order matters because each scan that stops subtracts
 * the stopping value from the cell, which changes where later scans stop. Duplicate boxes are
 * dropped, the rest are stored per cell in matrixofBBoxList, and numb sums their count. The scan
 * methods share matrix, x and the result fields, so they are meant to run inside a BBoxFinder,
 * which resets the cell afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace finalCode
{
    class FindBBoxes
    {
        #region Fields/Variables
        /// <summary>
        /// Supplies rownum, colnum and the matrix that FBBoxes fills; built from the data file name
        /// given to the constructor.
        /// </summary>
        ReadSubmatrix crs;

        /// <summary>
        /// Scratch list reused for every cell: filled from bboxes, copied into matrixofBBoxList,
        /// then cleared.
        /// </summary>
        ArrayList mb = new ArrayList();
        /// <summary>
        /// Per-cell lists of BoundingBox objects; an entry stays null wherever matrix holds zero.
        /// </summary>
        public ArrayList[,] matrixofBBoxList;

        /// <summary>
        /// Working copy whose scanned cell is lowered by the direction methods and then reset to x.
        /// </summary>
        private double[,] matrix;

        /// <summary>
        /// Last result of right (a), up (b), left (c) and down (e); each direction method returns
        /// its own field, and the BBoxFinder locals with the same names only shadow them.
        /// </summary>
        private int a, b, c, e;
        double x; // this serves as the cardinality
        /// <summary>
        /// Distinct boxes summed over all nonzero cells; SolveModel sizes its zeqn and yeqn arrays
        /// from this count.
        /// </summary>
        public int numb;
        /// <summary>
        /// Collects the 24 boxes of the current cell; CallBBoxFinder appends without clearing, so
        /// FBBoxes clears it after each cell.
        /// </summary>
        private List<BoundingBox> bboxes = new List<BoundingBox>();
        #endregion
        /// <summary>
        /// Only crs is built here; matrix and matrixofBBoxList stay null until FBBoxes runs.
        /// </summary>
        public FindBBoxes(string df)
        {
            crs = new ReadSubmatrix(df); // need this to modify the submatrix; to call rows, columns methods
        }

        public void FBBoxes(double[,] mymat) // mymat passed is a submat
        {
            // Copies mymat over crs's own dimensions, so mymat needs at least rownum rows and
            // colnum columns or indexing throws.
            for (int i = 0; i < crs.rownum; i++)
            {
                for (int j = 0; j < crs.colnum; j++)
                {
                    crs.myMatrix()[i, j] = mymat[i, j];
                }
            }
            // Reallocated on every call, so results of an earlier call are dropped.
            matrixofBBoxList = new ArrayList[crs.rownum, crs.colnum];
            matrix = new double[crs.rownum, crs.colnum];
            // matrix is cloned before RemoveRect runs, so the scans see the values as they are at
            // this point, while x is read from crs after it.
            matrix = (double[,])crs.myMatrix().Clone();
            crs.RemoveRect();
            // Reset so numb counts only the boxes of this call.
            numb = 0;
            for (int i = 0; i < crs.rownum; i++)
            {
                for (int j = 0; j < crs.colnum; j++)
                {
                    // Cells are picked from matrix, so zero cells get no search and keep a null
                    // list.
                    if (matrix[i, j] != 0)
                    {
                        // we need to find the maximum rectangle that covers this entry; using BBox response variables

                        x = crs.myMatrix()[i, j];
                        // Duplicates are removed before counting, so numb adds only distinct
                        // boxes.
                        CallBBoxFinder(i, j);
                        RemoveBBoxes(bboxes);
                        numb += bboxes.Count;

                        ConvertListToArrayList(i, j);

                        // ArrayList.Clone makes a shallow copy, so the stored list survives
                        // mb.Clear below while sharing the same BoundingBox objects.
                        matrixofBBoxList[i, j] = (ArrayList)mb.Clone(); 
                        mb.Clear();
                        bboxes.Clear();
                    }

                    // if we store in matrixofBBoxList then the [i,j] zero entries won't be included
                    // also the order of entries within the BBoxList can change
                }

            }
        }
        
        /// <summary>
        /// Appends every box of bboxes to mb in list order, after whatever mb already holds.
        /// </summary>
        public void ConvertListToArrayList(int r, int s)
        {
            for (int i = 0; i < bboxes.Count; i++)
            {
                mb.Add(bboxes.ToArray()[i]);
            }
        }

        /// <summary>
        /// Removes in place each box whose four sides equal those of an earlier box, keeping the
        /// first of each group in its original order. For A, B, A2, C with A2 equal to A, the pass
        /// at i = 0 drops A2 and leaves A, B, C. Lists of zero or one element are left unchanged.
        /// </summary>
        public void RemoveBBoxes(List<BoundingBox> list)
        {
            BoundingBox element1;
            BoundingBox element2;

            for (int i = 0; i < list.Count - 1; i++)
            {
                for (int j = i + 1; j < list.Count; )
                {
                    element1 = list[i];
                    element2 = list[j];


                    if (element1.d == element2.d && element1.l == element2.l && element1.r == element2.r && element1.u == element2.u)
                    {
                        // j is not advanced because RemoveAt shifts the next element into position
                        // j.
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
        /// Appends one box per ordering to the shared bboxes field and returns that same list. If
        /// no scan stops in any direction, the cell never changes and all 24 boxes are equal, which
        /// RemoveBBoxes then reduces to one.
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
        /// Scans the row toward lower column indices and stops at the first cell strictly smaller
        /// than the current matrix[m, n]; that value is subtracted from the cell and its column
        /// returned. With no such cell, or at column 0, the result is -1, one step outside the
        /// matrix. Example: in row 2 5 3 7 with n = 3, column 2 holds 3 &lt; 7, so the cell becomes
        /// 4 and 2 is returned.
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

                    else if (n - i == 0)
                    {
                        // Column 0 was reached without a smaller value, so the boundary is set to
                        // -1.
                        a = n - i - 1;
                        break;
                    }

                }
            }
            return a;
        }

        /// <summary>
        /// Same scan toward higher column indices: returns the column of the first strictly smaller
        /// cell after subtracting its value, or colnum when none is found or n is the last column.
        /// In row 2 5 3 7 with n = 0, nothing to the right is below 2, so 4 is returned and the
        /// cell is unchanged.
        /// </summary>
        public int left(int m, int n)
        {
            if (n == crs.colnum - 1)
            {
                c = crs.colnum;
            }
            else
            {
                for (int i = 1; i < crs.colnum - n; i++)
                {
                    if (matrix[m, n + i] < matrix[m, n])
                    {
                        matrix[m, n] = matrix[m, n] - matrix[m, n + i];
                        c = n + i;
                        break;
                    }

                    else if (n + i == crs.colnum - 1)
                    {
                        c = n + i + 1;
                        break;
                    }
                }
            }
            return c;
        }
        
        /// <summary>
        /// Same scan up the column toward row 0; returns the stopping row or -1, lowering matrix[m,
        /// n] in the same way.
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

                    else if (m - i == 0) // reaching upper wall
                    {
                        b = m - i - 1;
                        break;
                    }

                }
            }
            return b;
        }

        /// <summary>
        /// Same scan down the column; returns the stopping row or rownum as the outside boundary.
        /// </summary>
        public int down(int m, int n)
        {
            if (m == crs.rownum - 1)
            {
                e = crs.rownum;
            }
            else
            {
                for (int i = 1; i < crs.rownum - m; i++)
                {
                    if (matrix[m + i, n] < matrix[m, n])
                    {
                        matrix[m, n] = matrix[m, n] - matrix[m + i, n];
                        e = m + i;
                        break;
                    }

                    else if (m + i == crs.rownum - 1)
                    {
                        e = m + i + 1;
                        break;
                    }



                }
            }
            return e;
        }

        /// <summary>
        /// With 7 in the cell, 3 in the previous column and 6 directly above, running right first
        /// leaves 4, so up then passes the 6, while running up first stops at the 6. This method
        /// uses the order right, up, left, down; the next 23 methods run the other orders of the
        /// same four scans.
        /// </summary>
        public BoundingBox BBoxFinder1(int m, int n) 
        {
            int a = right(m, n);
            int b = up(m, n);
            int c = left(m, n);
            int e = down(m, n);

            // Each side is the stopping index or the sentinel outside the matrix, so the cell lies
            // strictly between r and l and strictly between u and d.
            BoundingBox bbox = new BoundingBox(a, c, b, e);
            // Resets the cell lowered by the scans so the next ordering starts from the same
            // value.
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder2(int m, int n)
        {
            int a = right(m, n);
            int b = up(m, n);
            int e = down(m, n);
            int c = left(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder3(int m, int n)
        {
            int a = right(m, n);
            int c = left(m, n);
            int b = up(m, n);
            int e = down(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder4(int m, int n)
        {
            int a = right(m, n);
            int c = left(m, n);
            int e = down(m, n);
            int b = up(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder5(int m, int n)
        {
            int a = right(m, n);
            int e = down(m, n);
            int b = up(m, n);
            int c = left(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder6(int m, int n)
        {
            int a = right(m, n);
            int e = down(m, n);
            int c = left(m, n);
            int b = up(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        /// <summary>
        /// Orders 7 to 12 start with up.
        /// </summary>
        public BoundingBox BBoxFinder7(int m, int n)
        {
            int b = up(m, n);
            int a = right(m, n);
            int c = left(m, n);
            int e = down(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder8(int m, int n)
        {
            int b = up(m, n);
            int a = right(m, n);
            int e = down(m, n);
            int c = left(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder9(int m, int n)
        {
            int b = up(m, n);
            int c = left(m, n);
            int a = right(m, n);
            int e = down(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder10(int m, int n)
        {
            int b = up(m, n);
            int c = left(m, n);
            int e = down(m, n);
            int a = right(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder11(int m, int n)
        {
            int b = up(m, n);
            int e = down(m, n);
            int a = right(m, n);
            int c = left(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder12(int m, int n)
        {
            int b = up(m, n);
            int e = down(m, n);
            int c = left(m, n);
            int a = right(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        /// <summary>
        /// Orders 13 to 18 start with left.
        /// </summary>
        public BoundingBox BBoxFinder13(int m, int n)
        {
            int c = left(m, n);
            int a = right(m, n);
            int b = up(m, n);
            int e = down(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder14(int m, int n)
        {
            int c = left(m, n);
            int a = right(m, n);
            int e = down(m, n);
            int b = up(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder15(int m, int n)
        {
            int c = left(m, n);
            int b = up(m, n);
            int a = right(m, n);
            int e = down(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder16(int m, int n)
        {
            int c = left(m, n);
            int b = up(m, n);
            int e = down(m, n);
            int a = right(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder17(int m, int n)
        {
            int c = left(m, n);
            int e = down(m, n);
            int a = right(m, n);
            int b = up(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder18(int m, int n)
        {
            int c = left(m, n);
            int e = down(m, n);
            int b = up(m, n);
            int a = right(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        /// <summary>
        /// Orders 19 to 24 start with down.
        /// </summary>
        public BoundingBox BBoxFinder19(int m, int n)
        {
            int e = down(m, n);
            int a = right(m, n);
            int b = up(m, n);
            int c = left(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder20(int m, int n)
        {
            int e = down(m, n);
            int a = right(m, n);
            int c = left(m, n);
            int b = up(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder21(int m, int n)
        {
            int e = down(m, n);
            int b = up(m, n);
            int a = right(m, n);
            int c = left(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder22(int m, int n)
        {
            int e = down(m, n);
            int b = up(m, n);
            int c = left(m, n);
            int a = right(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        public BoundingBox BBoxFinder23(int m, int n)
        {
            int e = down(m, n);
            int c = left(m, n);
            int a = right(m, n);
            int b = up(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }

        /// <summary>
        /// Last of the 24 orders: down, left, up, right.
        /// </summary>
        public BoundingBox BBoxFinder24(int m, int n)
        {
            int e = down(m, n);
            int c = left(m, n);
            int b = up(m, n);
            int a = right(m, n);

            BoundingBox bbox = new BoundingBox(a, c, b, e);
            matrix[m, n] = x; // then better just add x instead of zero outside
            return bbox;
        }
    }
}
