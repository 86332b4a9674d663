/*
 * For every nonzero cell of a matrix, builds a set of boxes around the cell from four directional
 * scans and keeps the distinct ones for that cell. Each scan walks along the cell's row or column
 * until it meets a smaller value and returns that index, or one past the edge if there is none. A
 * scan that meets a smaller value also lowers the working copy of the cell by that value, so later
 * scans depend on earlier ones. The 24 BBoxFinder methods run the four scans in each of the 24
 * possible orders and then reset the cell to x. FBBoxes gathers their results, drops duplicates,
 * counts them in numb and stores them in matrixofBBoxList.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Heuristics
{
    class FindBBoxes
    {
        private ReadSubmatrix crs;
        /// <summary>
        /// Holds one ArrayList of BoundingBox per cell; the entry stays null for cells whose value
        /// in matrix is zero.
        /// </summary>
        public ArrayList[,] matrixofBBoxList;
        /// <summary>
        /// bboxes and mb are working lists reused for each cell; FBBoxes clears both after storing
        /// a cell's result.
        /// </summary>
        List<BoundingBox> bboxes = new List<BoundingBox>();
        ArrayList mb = new ArrayList();
        /// <summary>
        /// This is the working copy that the scans read and change. The cell under test is lowered
        /// during a finder and put back to x at its end.
        /// </summary>
        double[,] matrix;
        /// <summary>
        /// These hold the last results of right (a), up (b), left (c) and down (e); being fields,
        /// they keep their values between calls.
        /// </summary>
        int a, b, c, e;
        /// <summary>
        /// This value is written back into the cell after each finder; it is read from crs after
        /// RemoveRect.
        /// </summary>
        double x;
        /// <summary>
        /// Total of distinct boxes over all cells; LR sizes its box-constraint array from it.
        /// </summary>
        public int numb;

        public FindBBoxes(string df)
        {
            crs = new ReadSubmatrix(df);
        }

        /// <summary>
        /// Copies mymat into crs cell by cell, so crs's own dimensions bound the copy and mymat
        /// must be at least that large. It then clones the values into matrix before crs.RemoveRect
        /// runs.
        /// </summary>
        public void FBBoxes(double[,] mymat)
        {
            for (int i = 0; i < crs.rownum; i++)
            {
                for (int j = 0; j < crs.colnum; j++)
                {
                    crs.myMatrix()[i, j] = mymat[i, j];
                }
            }
            // This is reallocated on every call, so lists from an earlier call are dropped.
            matrixofBBoxList = new ArrayList[crs.rownum, crs.colnum];
            matrix = new double[crs.rownum, crs.colnum];
            matrix = (double[,])crs.myMatrix().Clone();

            crs.RemoveRect();
            // numb is reset here, so a repeated FBBoxes call counts afresh.
            numb = 0;
            for (int row = 0; row < crs.rownum; row++)
            {
                for (int col = 0; col < crs.colnum; col++)
                {
                    // Cells are chosen by their value in matrix, the copy taken before RemoveRect,
                    // while x is read from crs afterwards.
                    if (matrix[row, col] != 0)
                    {
                        x = crs.myMatrix()[row, col];
                        // CallBBoxFinder appends 24 boxes to bboxes. Duplicates are removed before
                        // counting, so numb grows only by this cell's distinct boxes.
                        CallBBoxFinder(row, col);
                        RemoveBBoxes(bboxes);
                        numb += bboxes.Count;
                        ConvertListToArrayList(row, col);
                        // mb is cloned because it is cleared and refilled for the next cell.
                        matrixofBBoxList[row, col] = (ArrayList)mb.Clone();
                        mb.Clear();
                        bboxes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Appends every box in bboxes to mb, in list order.
        /// </summary>
        public void ConvertListToArrayList(int r, int c)
        {
            for (int x = 0; x < bboxes.Count; x++)
            {
                mb.Add(bboxes.ToArray()[x]);
            }
        }

        /// <summary>
        /// Removes each later box that equals an earlier one in all four fields d, l, r and u,
        /// keeping the first occurrence. k advances only when nothing was removed, because RemoveAt
        /// shifts the next box into position k. For example, boxes A, B, A, A reduce to A, B.
        /// </summary>
        public void RemoveBBoxes(List<BoundingBox> list)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                for (int k = i + 1; k < list.Count; )
                {
                    if (list[i].d == list[k].d && list[i].l == list[k].l && list[i].r == list[k].r && list[i].u == list[k].u)
                    {
                        list.RemoveAt(k);
                    }
                    else
                    {
                        k++;
                    }
                }
            }
        }

        /// <summary>
        /// Each finder resets the cell to x before returning, so all 24 start from the same cell
        /// value. The shared bboxes list is returned, not a copy.
        /// </summary>
        public List<BoundingBox> CallBBoxFinder(int r, int c)
        {
            bboxes.Add(BBoxFinder1(r, c));
            bboxes.Add(BBoxFinder2(r, c));
            bboxes.Add(BBoxFinder3(r, c));
            bboxes.Add(BBoxFinder4(r, c));
            bboxes.Add(BBoxFinder5(r, c));
            bboxes.Add(BBoxFinder6(r, c));
            bboxes.Add(BBoxFinder7(r, c));
            bboxes.Add(BBoxFinder8(r, c));
            bboxes.Add(BBoxFinder9(r, c));
            bboxes.Add(BBoxFinder10(r, c));
            bboxes.Add(BBoxFinder11(r, c));
            bboxes.Add(BBoxFinder12(r, c));
            bboxes.Add(BBoxFinder13(r, c));
            bboxes.Add(BBoxFinder14(r, c));
            bboxes.Add(BBoxFinder15(r, c));
            bboxes.Add(BBoxFinder16(r, c));
            bboxes.Add(BBoxFinder17(r, c));
            bboxes.Add(BBoxFinder18(r, c));
            bboxes.Add(BBoxFinder19(r, c));
            bboxes.Add(BBoxFinder20(r, c));
            bboxes.Add(BBoxFinder21(r, c));
            bboxes.Add(BBoxFinder22(r, c));
            bboxes.Add(BBoxFinder23(r, c));
            bboxes.Add(BBoxFinder24(r, c));

            return bboxes;
        }

        /// <summary>
        /// Scans the row toward column 0 for the first value smaller than the working value at (m,
        /// n), subtracts that value from the cell and returns its column. With row values 3, 5, 4
        /// and n = 2, the 5 is skipped and the 3 is found at column 0, so the cell becomes 1 and 0
        /// is returned. If no smaller value exists, or n is 0, the result is -1, one step past the
        /// edge.
        /// </summary>
        public int right(int m, int n)/* ***right*** */
        {
            if (n == 0)
            {
                a = -1;
            }
            else
            {
                for (int q = 1; q <= n; q++)
                {
                    // Equal or larger values do not stop the scan; only a strictly smaller one
                    // does.
                    if (matrix[m, n - q] < matrix[m, n])
                    {
                        matrix[m, n] = matrix[m, n] - matrix[m, n - q];
                        a = n - q;
                        break;
                    }
                    else if (((n - q) == 0))
                    {
                        a = (n - q) - 1;
                        break;
                    }
                }
            }
            return a;
        }

        /// <summary>
        /// Mirrors right toward the last column. It returns the column of the first smaller value
        /// after n and lowers the cell by that value, or returns colnum when none is found.
        /// </summary>
        public int left(int m, int n)/* ***left*** */
        {
            if (n == (crs.colnum - 1))
            {
                // At the last column the result is colnum directly, the same value a scan that
                // finds nothing would return.
                c = crs.colnum;
            }
            else
            {
                for (int q = 1; q < crs.colnum - n; q++)
                {
                    if (matrix[m, n + q] < matrix[m, n])
                    {
                        matrix[m, n] = matrix[m, n] - matrix[m, n + q];
                        c = n + q;
                        break;
                    }
                    else if ((n + q) == (crs.colnum - 1))
                    {
                        c = (n + q) + 1;
                        break;
                    }
                }
            }
            return c;
        }

        /// <summary>
        /// Does the same scan as right, but up the column toward row 0, returning the row of the
        /// first smaller value or -1.
        /// </summary>
        public int up(int m, int n)/* ***up*** */
        {
            if (m == 0)
            {
                b = -1;
            }
            else
            {
                for (int q = 1; q <= m; q++)
                {
                    if (matrix[m - q, n] < matrix[m, n])
                    {
                        matrix[m, n] = matrix[m, n] - matrix[m - q, n];
                        b = m - q;
                        break;
                    }
                    else if (((m - q) == 0))
                    {
                        b = (m - q) - 1;
                        break;
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Does the same scan down the column toward the last row, returning the row of the first
        /// smaller value or rownum.
        /// </summary>
        public int down(int m, int n)/* ***down*** */
        {
            if (m == (crs.rownum - 1))
            {
                e = crs.rownum;
            }
            else
            {
                for (int q = 1; q < crs.rownum - m; q++)
                {
                    if (matrix[m + q, n] < matrix[m, n])
                    {
                        matrix[m, n] = matrix[m, n] - matrix[m + q, n];
                        e = m + q;
                        break;
                    }
                    else if ((m + q) == (crs.rownum - 1))
                    {
                        e = (m + q) + 1;
                        break;
                    }
                }
            }
            return e;
        }

        /// <summary>
        /// Runs right, up, left and down in that order. Each scan that meets a smaller value lowers
        /// matrix[m, n], so a later scan compares against a reduced cell and may stop farther out.
        /// If right lowers a cell from 4 to 1, up then needs a value below 1 to stop.
        /// </summary>
        public BoundingBox BBoxFinder1(int m, int n)
        {
            int r1 = right(m, n);
            int u1 = up(m, n);
            int l1 = left(m, n);
            int d1 = down(m, n);
            BoundingBox bbox1 = new BoundingBox(r1, l1, u1, d1);
            // Putting x back undoes whatever the four scans subtracted, so the next finder starts
            // from the same value.
            matrix[m, n] = x;
            return bbox1;
        }
        /// <summary>
        /// This and the remaining finders differ only in scan order; together the 24 methods cover
        /// every ordering of the four scans exactly once.
        /// </summary>
        public BoundingBox BBoxFinder2(int m, int n)
        {
            int r2 = right(m, n);
            int u2 = up(m, n);
            int d2 = down(m, n);
            int l2 = left(m, n);
            BoundingBox bbox2 = new BoundingBox(r2, l2, u2, d2);
            matrix[m, n] = x;
            return bbox2;
        }

        public BoundingBox BBoxFinder3(int m, int n)
        {
            int r3 = right(m, n);
            int l3 = left(m, n);
            int u3 = up(m, n);
            int d3 = down(m, n);
            BoundingBox bbox3 = new BoundingBox(r3, l3, u3, d3);
            matrix[m, n] = x;
            return bbox3;
        }

        public BoundingBox BBoxFinder4(int m, int n)
        {
            int r4 = right(m, n);
            int l4 = left(m, n);
            int d4 = down(m, n);
            int u4 = up(m, n);
            BoundingBox bbox4 = new BoundingBox(r4, l4, u4, d4);
            matrix[m, n] = x;
            return bbox4;
        }

        public BoundingBox BBoxFinder5(int m, int n)
        {
            int r5 = right(m, n);
            int d5 = down(m, n);
            int u5 = up(m, n);
            int l5 = left(m, n);
            BoundingBox bbox5 = new BoundingBox(r5, l5, u5, d5);
            matrix[m, n] = x;
            return bbox5;
        }

        public BoundingBox BBoxFinder6(int m, int n)
        {
            int r6 = right(m, n);
            int d6 = down(m, n);
            int l6 = left(m, n);
            int u6 = up(m, n);
            BoundingBox bbox6 = new BoundingBox(r6, l6, u6, d6);
            matrix[m, n] = x;
            return bbox6;
        }

        public BoundingBox BBoxFinder7(int m, int n)
        {
            int u7 = up(m, n);
            int r7 = right(m, n);
            int l7 = left(m, n);
            int d7 = down(m, n);

            BoundingBox bbox7 = new BoundingBox(r7, l7, u7, d7);
            matrix[m, n] = x;
            return bbox7;
        }

        public BoundingBox BBoxFinder8(int m, int n)
        {
            int u8 = up(m, n);
            int r8 = right(m, n);
            int d8 = down(m, n);
            int l8 = left(m, n);

            BoundingBox bbox8 = new BoundingBox(r8, l8, u8, d8);
            matrix[m, n] = x;
            return bbox8;
        }

        public BoundingBox BBoxFinder9(int m, int n)
        {
            int u9 = up(m, n);
            int l9 = left(m, n);
            int r9 = right(m, n);
            int d9 = down(m, n);

            BoundingBox bbox9 = new BoundingBox(r9, l9, u9, d9);
            matrix[m, n] = x;
            return bbox9;
        }

        public BoundingBox BBoxFinder10(int m, int n)
        {
            int u10 = up(m, n);
            int l10 = left(m, n);
            int d10 = down(m, n);
            int r10 = right(m, n);

            BoundingBox bbox10 = new BoundingBox(r10, l10, u10, d10);
            matrix[m, n] = x;
            return bbox10;
        }

        public BoundingBox BBoxFinder11(int m, int n)
        {
            int u11 = up(m, n);
            int d11 = down(m, n);
            int r11 = right(m, n);
            int l11 = left(m, n);

            BoundingBox bbox11 = new BoundingBox(r11, l11, u11, d11);
            matrix[m, n] = x;
            return bbox11;
        }

        public BoundingBox BBoxFinder12(int m, int n)
        {
            int u12 = up(m, n);
            int d12 = down(m, n);
            int l12 = left(m, n);
            int r12 = right(m, n);

            BoundingBox bbox12 = new BoundingBox(r12, l12, u12, d12);
            matrix[m, n] = x;
            return bbox12;
        }

        public BoundingBox BBoxFinder13(int m, int n)
        {
            int l13 = left(m, n);
            int r13 = right(m, n);
            int u13 = up(m, n);
            int d13 = down(m, n);

            BoundingBox bbox13 = new BoundingBox(r13, l13, u13, d13);
            matrix[m, n] = x;
            return bbox13;
        }

        public BoundingBox BBoxFinder14(int m, int n)
        {
            int l14 = left(m, n);
            int r14 = right(m, n);
            int d14 = down(m, n);
            int u14 = up(m, n);

            BoundingBox bbox14 = new BoundingBox(r14, l14, u14, d14);
            matrix[m, n] = x;
            return bbox14;
        }

        public BoundingBox BBoxFinder15(int m, int n)
        {
            int l15 = left(m, n);
            int u15 = up(m, n);
            int r15 = right(m, n);
            int d15 = down(m, n);

            BoundingBox bbox15 = new BoundingBox(r15, l15, u15, d15);
            matrix[m, n] = x;
            return bbox15;
        }

        public BoundingBox BBoxFinder16(int m, int n)
        {
            int l16 = left(m, n);
            int u16 = up(m, n);
            int d16 = down(m, n);
            int r16 = right(m, n);

            BoundingBox bbox16 = new BoundingBox(r16, l16, u16, d16);
            matrix[m, n] = x;
            return bbox16;
        }

        public BoundingBox BBoxFinder17(int m, int n)
        {
            int l17 = left(m, n);
            int d17 = down(m, n);
            int r17 = right(m, n);
            int u17 = up(m, n);

            BoundingBox bbox17 = new BoundingBox(r17, l17, u17, d17);
            matrix[m, n] = x;
            return bbox17;
        }

        public BoundingBox BBoxFinder18(int m, int n)
        {
            int l18 = left(m, n);
            int d18 = down(m, n);
            int u18 = up(m, n);
            int r18 = right(m, n);

            BoundingBox bbox18 = new BoundingBox(r18, l18, u18, d18);
            matrix[m, n] = x;
            return bbox18;
        }

        public BoundingBox BBoxFinder19(int m, int n)
        {
            int d19 = down(m, n);
            int r19 = right(m, n);
            int u19 = up(m, n);
            int l19 = left(m, n);

            BoundingBox bbox19 = new BoundingBox(r19, l19, u19, d19);
            matrix[m, n] = x;
            return bbox19;
        }

        public BoundingBox BBoxFinder20(int m, int n)
        {
            int d20 = down(m, n);
            int r20 = right(m, n);
            int l20 = left(m, n);
            int u20 = up(m, n);

            BoundingBox bbox20 = new BoundingBox(r20, l20, u20, d20);
            matrix[m, n] = x;
            return bbox20;
        }

        public BoundingBox BBoxFinder21(int m, int n)
        {
            int d21 = down(m, n);
            int u21 = up(m, n);
            int r21 = right(m, n);
            int l21 = left(m, n);

            BoundingBox bbox21 = new BoundingBox(r21, l21, u21, d21);
            matrix[m, n] = x;
            return bbox21;
        }

        public BoundingBox BBoxFinder22(int m, int n)
        {
            int d22 = down(m, n);
            int u22 = up(m, n);
            int l22 = left(m, n);
            int r22 = right(m, n);

            BoundingBox bbox22 = new BoundingBox(r22, l22, u22, d22);
            matrix[m, n] = x;
            return bbox22;
        }

        public BoundingBox BBoxFinder23(int m, int n)
        {
            int d23 = down(m, n);
            int l23 = left(m, n);
            int r23 = right(m, n);
            int u23 = up(m, n);

            BoundingBox bbox23 = new BoundingBox(r23, l23, u23, d23);
            matrix[m, n] = x;
            return bbox23;
        }

        public BoundingBox BBoxFinder24(int m, int n)
        {
            int d24 = down(m, n);
            int l24 = left(m, n);
            int u24 = up(m, n);
            int r24 = right(m, n);

            BoundingBox bbox24 = new BoundingBox(r24, l24, u24, d24);
            matrix[m, n] = x;
            return bbox24;
        }
    }
}
