using System.Collections.Generic;
using ILOG.Concert;
using ILOG.CPLEX;

namespace Heuristics
{
    /// <summary>
    /// Four box edges named u, d, l, r; FindBBoxes fills them, and Rectangle.checkBBox1 tests
    /// rectangles against them.
    /// </summary>
    class BoundingBox
    {
        public int u;
        public int d;
        public int l;
        public int r;

        public BoundingBox()
        {
        }
        public BoundingBox(int u_, int d_, int l_, int r_)
        {
            u = u_;
            d = d_;
            l = l_;
            r = r_;
        }

        public BoundingBox Clone()
        {
            BoundingBox box = new BoundingBox();
            box.u = u;
            box.d = d;
            box.l = l;
            box.r = r;
            return box;
        }

    }

    class FindBBoxes
    {
        /// <summary>
        /// For each nonzero cell, four boxes in the order used when the master constraints are
        /// built.
        /// </summary>
        public List<BoundingBox>[,] matrixofBBoxList;
        public int numb;

        public FindBBoxes(string DataFile)
        {
            ReadData redata = new ReadData(DataFile);
        }

        /// <summary>
        /// Rebuilds all box lists from A; it is called again for each new matrix.
        /// </summary>
        public void FBBoxes(double[,] A)
        {
            matrixofBBoxList = new List<BoundingBox>[A.GetLength(0), A.GetLength(1)];
            for (int i = 0; i < A.GetLength(0); i++)
            {
                for (int j = 0; j < A.GetLength(1); j++)
                {
                    matrixofBBoxList[i, j] = new List<BoundingBox>();
                }
            }

            // Sentinels outside the column range, so the first nonzero cell replaces them.
            int left = A.GetLength(1) + 2;
            int right = -2;
            int up = 0;
            int down = 0;

            for (int i = 0; i < A.GetLength(0); i++)
            {
                for (int j = 0; j < A.GetLength(1); j++)
                {
                    if (A[i, j] != 0)
                    {
                        BoundingBox tempB = new BoundingBox(-1, -1, -1, -1);
                        BoundingBox tempBB = new BoundingBox(-1, -1, -1, -1);
                        for (int k = 0; k < A.GetLength(0); k++)
                        {
                            int l;
                            for (l = 0; l < A.GetLength(1); l++)
                            {
                                if (A[k, l] != 0)
                                {
                                    if (k < left)
                                    {
                                        left = k;
                                        tempB.l = k;
                                    }
                                    if (k > right)
                                    {
                                        right = k;
                                        tempB.r = k;
                                    }
                                    if (l > down)
                                    {
                                        down = l;
                                        tempB.d = l;
                                    }
                                    if (tempBB.u == -1)
                                    {
                                        up = l;
                                        tempB.u = l;
                                    }
                                }
                            }
                            // The inner loop always runs to the end, so this reset runs after
                            // every row.
                            if (l == A.GetLength(1))
                            {
                                left = A.GetLength(1) + 2;
                                right = -2;
                                up = 0;
                                down = 0;
                            }
                        }
                        // Each nonzero cell gets four box copies; clones keep later edits to tempB
                        // and tempBB from reaching the stored entries.
                        matrixofBBoxList[i, j].Add(tempB.Clone());
                        tempB.u = up;
                        tempB.d = down - 1;
                        matrixofBBoxList[i, j].Add(tempB.Clone());
                        tempBB.l = left + 1;
                        matrixofBBoxList[i, j].Add(tempBB.Clone());
                        tempBB.r = right;
                        matrixofBBoxList[i, j].Add(tempBB.Clone());
                    }
                }
            }
            // Fixed edge values for corner cells. Cell [0,0] must be nonzero, or its list is empty
            // and indexing fails.
            matrixofBBoxList[0, 0][0].u = 0;
            matrixofBBoxList[matrixofBBoxList.GetLength(0) - 1, 0][1].d = A.GetLength(0);
            matrixofBBoxList[0, A.GetLength(1) - 1][2].l = 0;
            matrixofBBoxList[matrixofBBoxList.GetLength(0) - 1, 0][3].r = A.GetLength(1);
            // numb counts nonzero cells and sizes the array of box constraints in LR.
            numb = 0;
            for (int a = 0; a < A.GetLength(0); a++)
            {
                for (int b = 0; b < A.GetLength(1); b++)
                {
                    if (A[a, b] != 0)
                    {
                        numb++;
                    }
                }
            }


        }
    }
}
