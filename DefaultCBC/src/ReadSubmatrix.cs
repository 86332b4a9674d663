using System.Collections.Generic;
using System.Linq;
namespace DefaultCBC
{
    class ReadSubmatrix
    {
        private ReadData rdata;
        public int rownum;
        public int colnum;
        public int max;
        public int maxsize;
        public int minimum;
        private double min;
        private List<Rectangle> rectangles;
        public bool adj1;
        public bool adj2;

        public ReadSubmatrix(string datafile)
        {
            //Takes the user given text file and sends it to ReadData class
            rdata = new ReadData(datafile);

            //initialize the list of rectangles
            rectangles = new List<Rectangle>();

            //number of rows and columns in the input matrix
            rownum = rdata.norow();
            colnum = rdata.nocol();

            //Nested for loops to generate all possible rectangles within the input matrix.
            //The corners of each rectangle are recorded via i,j,k,l
            //The rectangle is then constructed and recorded to the end of the list.
            for (int j = 0; j < rownum; j++)
            {
                for (int k = 0; k < colnum; k++)
                {
                    // i starts at j and l starts at k, so each rectangle is produced exactly once
                    // with its start no greater than its end. An R x C matrix gives R(R+1)/2 *
                    // C(C+1)/2 rectangles; a 10x10 matrix gives 3025.
                    for (int i = j; i < rownum; i++)
                    {
                        for (int l = k; l < colnum; l++)
                        {
                            Rectangle rect1 = new Rectangle(j, i, k, l, rdata);
                            rectangles.Add(rect1);
                        }
                    }
                }
            }
        }

        // Removes rectangles that have a minimum value of 0
        public void RemoveRect()
        {
            // The index only advances when nothing is removed, so the element that shifts into
            // slot i is also checked.
            for (int i = 0; i < rectangles.Count; )
            {
                if (rectangles.ElementAt(i).Minimum() == 0)
                {
                    rectangles.RemoveAt(i);
                }
                else
                {
                    i++;
                }

            }
        }



        // Given two indices, returns either a boolean value or two boolean values to say
        // if two rectangles are adjacent via size (not overlapping) or via side (touching).
        public bool IsAdjacent(int i, int j)
        {
            if (rectangles[i].yi == rectangles[j].yi && rectangles[i].yf == rectangles[j].yf)
            {
                if ((rectangles[j].xi) - (rectangles[i].xf) == 1)
                {
                    adj1 = true;
                    adj2 = false;
                    return true;
                }

            }


            if (rectangles[i].xi == rectangles[j].xi && rectangles[i].xf == rectangles[j].xf)
            {
                if ((rectangles[j].yi) - (rectangles[i].yf) == 1)
                {
                    adj1 = false;
                    adj2 = true;
                    return true;
                }
            }
            adj1 = false;
            adj2 = false;
            return false;




        }

        //find the max rectangle in the list by comapring index values.
        public int FindMax()
        {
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

        // find the Max size rectangle in the list(prev Max value), by comparing the size of the rectangles.
        public int FindMaxSize()
        {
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



        // Finds the minimum rectanlge withins the list by comparing index values
        public int FindMin()
        {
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

        //subroutines are called so that the Sbm(submatrix) of the rectangle can be updated after the previous Max Rectangle has beem removed
        //(changing all those values to 0)  
        public void Update()
        {
            UpdateSbm();
            UpdateMin();
            UpdateIndex();
        }
        /*The index for each rectangle is generated by the number of rows, number of columns, and minimum of each rectangles
         *  Subroutines need to be called so the rectangles are accurately updated,
         * as needed for the Default CBC Heuristic 
         */
        public void UpdateSbm()
        {
            for (int i = 0; i < rectangles.Count; i++)
            {

                int k = 0;
                int g = 0;

                for (int m = rectangles[i].xi; m <= rectangles[i].xf; m++)
                {
                    for (int h = rectangles[i].yi; h <= rectangles[i].yf; h++)
                    {
                        // Copies into the existing sbmofrect, whose size was fixed when the
                        // rectangle was built.
                        rectangles[i].sbmofrect[k, g] = this.myMatrix()[m, h];
                        g++;
                    }
                    g = 0;
                    k++;
                }


            }

        }

        // calculates the minimum value from their respected Sbms (submatrices)
        public void UpdateMin()
        {


            for (int i = 0; i < rectangles.Count; i++)
            {
                // Reads the current shared matrix, so minimums reflect earlier subtractions.
                min = this.myMatrix()[rectangles[i].xi, rectangles[i].yi];
                for (int k = rectangles[i].xi; k <= rectangles[i].xf; k++)
                {
                    for (int l = rectangles[i].yi; l <= rectangles[i].yf; l++)
                    {
                        if (this.myMatrix()[k, l] < min)
                        {
                            min = this.myMatrix()[k, l];
                        }
                    }
                }
                rectangles[i].minofrect = min;
            }




        }

        //Updates the index by taking in the updated number of rows, columns, and minimum values of each rectangle
        public void UpdateIndex()
        {
            for (int i = 0; i < rectangles.Count; i++)
            {
                int row = rectangles.ElementAt(i).sbmofrect.GetLength(0);
                int col = rectangles.ElementAt(i).sbmofrect.GetLength(1);
                // Area comes from the submatrix dimensions, which never change, so only the
                // minimum changes the index.
                rectangles[i].indexofrect = (row * col) * rectangles[i].minofrect;
            }

        }

        //returns the full list of rectangles within the input matrix
        public List<Rectangle> ListOfRectangles()
        {
            return rectangles;
        }

        //returns the an array based on the rows and columns of the input matrix file
        public double[,] myMatrix()
        {
            return rdata.mymat();
        }
    }
}
