using System;

namespace DefaultCBC
{
    class Rectangle : ICloneable
    {
        public int xi;
        public int yi;
        public int xf;
        public int yf;
        public BoundingBox box;
        public int m;
        public int n;
        ReadData read;
        public int[,] binaryMatrix;
        public double minofrect;
        public double[,] sbmofrect;
        public double indexofrect;
        public int size;

        public Rectangle() { }
        /// <summary>
        /// Parameter order is xi, xf, yi, yf; x is the row and y is the column.
        /// </summary>
        public Rectangle(int xi_, int xf_, int yi_, int yf_, ReadData reader_)
        {
            //each rectangle is given a starting index and a ending index 
            this.read = reader_;
            xi = xi_;
            xf = xf_;
            yi = yi_;
            yf = yf_;

            //Binary Matrix is generated to keep tack of rectangles(1's and 0's) if created/destroyed
            // Mainly used for debugging
            binMatrix();

            //calculates the minimum of the rectangles given the dimensions of each
            Minimum();
            //the Sbm(submatrix) is generated given the dimensions / parameters of each
            Submatrix();
            //Index is generated(buy calculating the number of rows,colums,etc)
            Index();
        }

        //calculates the index of each rectangle, as required by the Default CBC heuristic
        public void Index()
        {
            //calculates the number of rowns and columns of each rectangle
            int row = xf - xi + 1;

            int col = yf - yi + 1;
            size = row * col;
            indexofrect = (row * col) * minofrect;

        }

        // Generates the representative Sbm(submatrix) of each rectangle given the size,starting/ending indexes
        public void Submatrix()
        {
            sbmofrect = new double[xf - xi + 1, yf - yi + 1];

            int n = 0;
            int m = 0;

            for (int i = xi; i <= xf; i++)
            {

                for (int j = yi; j <= yf; j++)
                {
                    sbmofrect[n, m] = read.mymat()[i, j];
                    m++;
                }
                m = 0;
                n++;


            }


        }

        //Generates Binary Matrices according to the size of the submatrix generate above.
        public int[,] binMatrix()
        {
            // This is a full-size matrix for every rectangle, so memory grows with the rectangle
            // count times the matrix size.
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

        //Calculates the minimum of each rectangle
        public double Minimum()
        {
            // Starts at MaxValue, so any cell replaces it; the range is never empty because xi <=
            // xf and yi <= yf.
            minofrect = double.MaxValue;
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

        //Checks each rectangle with the bounding box to see if the index are entirely within
        //or ouside the region of interest
        public bool checkBBox1(BoundingBox box1)
        {
            box = box1;
            if (yf <= box.l - 1 && yi >= box.r + 1 && xf <= box.d - 1 && xi >= box.u + 1)
            {
                return true;
            }
            return false;
        }
        
        // Second way of checking bounding box.
        // Used if any cell is entirely within region of interest
        public bool checkBBox2(int m_, int n_)
        {
            m = m_;
            n = n_;

            if (yi <= n && n <= yf && xi <= m && m <= xf)
            {
                return true;
            }

            return false;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public Rectangle Clone()
        {
            Rectangle clone = new Rectangle();
            clone.binaryMatrix = (int[,])this.binaryMatrix.Clone();
            clone.box = this.box == null ? null : this.box.Clone();
            clone.indexofrect = this.indexofrect;
            clone.m = this.m;
            clone.minofrect = this.minofrect;
            clone.n = this.n;
            clone.read = this.read.Clone();
            clone.sbmofrect = (double[,])this.sbmofrect.Clone();
            clone.size = this.size;
            clone.xf = this.xf;
            clone.xi = this.xi;
            clone.yf = this.yf;
            clone.yi = this.yi;
            return clone;
        }
    }
}
