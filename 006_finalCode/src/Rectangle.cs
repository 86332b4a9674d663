/*
 * Represents one block of grid cells with inclusive row bounds xi..xf and column bounds yi..yf. It
 * caches a full-grid 0/1 mask, the block's values, its minimum, maximum and cell count, the count
 * times the minimum, and whether all cells are equal. The main constructor computes these once
 * from the ReadData grid, and ReadSubmatrix.Update can later rewrite some of them. checkBBox1 and
 * checkBBox2 test the block against a bounding box or a single cell. Clone copies every field.
 */
using System;
using System.Linq;

namespace finalCode
{
    class Rectangle : ICloneable
    {
        /// <summary>
        /// m and n hold the last cell passed to checkBBox2.
        /// </summary>
        public int xi, yi, xf, yf, m, n;
        private ReadData read;
        /// <summary>
        /// Replaced by the box passed to checkBBox1; until then it is a new default box.
        /// </summary>
        public BoundingBox box;
        public int[,] binaryMatrix;
        public double minofrect, maxofrect;
        public double[,] sbmofrect;
        public double indexofrect;
        public int size;
        public bool sameint;

        /// <summary>
        /// initializes an empty rectangle
        /// </summary>
        public Rectangle()
        {

        }

        /// <summary>
        /// initializes the rectangle with its 4 corners and a readdata from class
        /// calls the index of the rectangle, submatrix, bin matrix, min/max/sameintensity
        /// </summary>
        public Rectangle(int xi_, int xf_, int yi_, int yf_, ReadData reader_)
        {
            box = new BoundingBox();
            read = reader_;
            xi = xi_; xf = xf_; yi = yi_; yf = yf_;
            // The order matters: Index needs minofrect, and SameIntensity needs the minimum,
            // maximum and size, so those run first.
            binMatrix(); Minimum(); Maximum(); Submatrix(); Index(); SameIntensity();
        }

        /// <summary>
        /// index method that calls multiplication of n * m * min
        /// </summary>
        public void Index()
        {
            // Example: rows 1..2 and columns 0..2 with minimum 4 give size 6 and indexofrect 24.
            int row = (xf - xi) + 1;
            int col = (yf - yi) + 1;
            size = row * col;
            indexofrect = row * col * minofrect;
        }

        /// <summary>
        /// submatrix method that creates a submatrix with the values of rectangle
        /// </summary>
        public void Submatrix()
        {
            sbmofrect = new double[(xf - xi) + 1, (yf - yi) + 1];
            int ii = 0; int jj = 0;
            for (int i = xi; i <= xf; i++)
            {
                for (int j = yi; j <= yf; j++)
				{
					sbmofrect[ii, jj] = read.mymat()[i, j];
                    jj++;
				}
                jj = 0;
                ii++;
			}
        }

		/// <summary>
        /// binary matrix of rectangle
        /// </summary>
        public int[,] binMatrix()
        {
            // The mask covers the whole grid, not just the block. Rows 1..2 and columns 0..1 of a
            // 3 by 3 grid set four 1s and leave five 0s.
            binaryMatrix = new int[read.norow(), read.nocol()];

            for (int i = xi; i <= xf; i++)
            {
                for (int j = yi; j <= yf; j++)
                {
                    binaryMatrix[i, j] = 1;
                }
            }
            return binaryMatrix;
        }
        
        /// <summary>
        /// method that calculates minimum of rectangle
        /// </summary>
        public double Minimum()
        {
            // The MaxValue seed is replaced by the first cell, since the constructor's bounds
            // always span at least one cell.
            minofrect = System.Double.MaxValue;
            for (int i = xi; i <= xf; i++)
            {
                for (int j = yi; j <= yf; j++)
                {
                    if (read.mymat()[i, j] < minofrect)
                    {
                        minofrect = read.mymat()[i, j];
                    }
                }
            }
            return minofrect;
        }

        public double Maximum()
        {
            maxofrect = System.Double.MinValue;
            for (int i = xi; i <= xf; i++)
            {
                for (int j = yi; j <= yf; j++)
                {
                    if (read.mymat()[i, j] > maxofrect)
                    {
                        maxofrect = read.mymat()[i, j];
                    }
                }
            }
            return maxofrect;
        }

        public void SameIntensity()
        {
            // Only ever sets the flag to true; it starts false and this method never clears it.
            if (maxofrect == minofrect && size > 1.1)
            {
                sameint = true;
            }
        }

        public bool checkBBox1(BoundingBox box1)
        {
            box = box1;
            // True only if the block lies strictly inside the box: columns r+1 to l-1 and rows u+1
            // to d-1. Example: r = 0, l = 3, u = -1, d = 1 admits blocks in row 0 within columns 1
            // to 2.
            if (yf <= box.l-1 && yi >= box.r+1 && xf <= box.d-1 && xi >= box.u+1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool checkBBox2(int m_, int n_)
        {
            m = m_;
            n = n_;
            // Inclusive test of whether cell (m_, n_) lies in the block; the cell is also kept in
            // m and n.
            if (yi <= n && n <= yf && xi <= m && m <= xf)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Create a clone of this object (deep copy)
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        public Rectangle Clone()
        {
            Rectangle obj = new Rectangle();
            // Array.Clone on these value-type arrays gives independent copies; box and read rely
            // on their own Clone methods.
            obj.binaryMatrix = (int[,])this.binaryMatrix.Clone();
            obj.box = this.box.Clone();
            obj.indexofrect = this.indexofrect;
            obj.minofrect = this.minofrect;
            obj.m = this.m;
            obj.n = this.n;
            obj.read = this.read.Clone();
            obj.sbmofrect = (double[,])this.sbmofrect.Clone();
            obj.size = this.size;
            obj.maxofrect = this.maxofrect;
            obj.sameint = this.sameint;
            obj.xf = this.xf;
            obj.xi = this.xi;
            obj.yf = this.yf;
            obj.yi = this.yi;
            return obj;
        }
    }
}
