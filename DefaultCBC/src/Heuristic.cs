using System.Collections.Generic;
using System.Linq;

namespace DefaultCBC
{
    class Heuristic
    {
        private double sum;
        //r records the number of beams needed for each input file
        public int r;

        private ReadSubmatrix hrs;

        private double[,] hmatrix;
        //list of indicator variables for each cell of the input matrix
        public double[] qy;
        //copy of the initial list of rectangles
        private List<Rectangle> clonelist;
        //count
        private int c;

        //Takes in user given textfile input and sends it to the Readsubmatrix class
        public Heuristic(string Datafile)
        {


            //Subroutines are then called based on the file name
            hrs = new ReadSubmatrix(Datafile);

            hrs.RemoveRect();
            c = hrs.ListOfRectangles().Count;
            hmatrix = (double[,])hrs.myMatrix().Clone();
            // Copies the list itself but not the rectangles, which are shared; only the list order
            // is preserved.
            clonelist = new List<Rectangle>(hrs.ListOfRectangles());

            qy = new double[hrs.ListOfRectangles().Count];



            // calculate the sum of the i/p matrix.
            for (int i = 0; i < hrs.rownum; i++)
            {
                for (int j = 0; j < hrs.colnum; j++)
                {

                    sum += hrs.myMatrix()[i, j];

                }
            }


            //This runs through the rectangles and sets the indicator variable of each of them to 0
            for (int i = 0; i < hrs.ListOfRectangles().Count; i++)
            {
                qy[i] = 0;

            }



       
            // If no rectangle survives RemoveRect, the list is empty and ListOfRectangles()[m]
            // throws.
            int m = hrs.FindMax();

            // If the sum of the array is not 0, then run the Default CBC heuristic
            while (sum > .01)
            {
                // the for loops subtract minimum from each cell within the heurstic
                for (int i = hrs.ListOfRectangles()[m].xi; i <= hrs.ListOfRectangles()[m].xf; i++)
                {
                    for (int j = hrs.ListOfRectangles()[m].yi; j <= hrs.ListOfRectangles()[m].yf; j++)
                    {
                        // Subtracting the minimum never drives a cell below zero, because the
                        // minimum is taken over this same rectangle; it leaves at least one cell
                        // at zero, so the next RemoveRect drops this rectangle.
                        hrs.myMatrix()[i, j] = hrs.myMatrix()[i, j] - hrs.ListOfRectangles()[m].minofrect;

                    }
                }


                // updates the sum by subtracting the index value of the Max rectangle
                sum = sum - hrs.ListOfRectangles()[m].indexofrect;

                int max_xi = hrs.ListOfRectangles().ElementAt(m).xi;
                int max_xf = hrs.ListOfRectangles().ElementAt(m).xf;
                int max_yi = hrs.ListOfRectangles().ElementAt(m).yi;
                int max_yf = hrs.ListOfRectangles().ElementAt(m).yf;
                // this block determines the value of the qy variables based on the rectangle and clonelist

                for (int l = 0; l < clonelist.Count; l++)
                {
                    if (clonelist[l].xi == max_xi && clonelist[l].xf == max_xf && clonelist[l].yi == max_yi && clonelist[l].yf == max_yf)
                    {
                        qy[l] = 1;
                    }


                }


               // This block updates the sbm,minimum, and index values, then removes and refills the rectangles in the list with those updated values.
                hrs.Update();
                // Rectangles whose minimum became zero are dropped, so FindMax only picks ones
                // that can still be subtracted.
                hrs.RemoveRect();
                m = hrs.FindMax();

                r++;
            }
         

            // restores the matrix after the Heuristic is run so multiple input matrices can be run in succession
            for (int i = 0; i < hrs.rownum; i++)
            {
                for (int j = 0; j < hrs.colnum; j++)
                {

                    // myMatrix returns the shared array that the loop above changed in place, so
                    // this copies the original values back from hmatrix.
                    hrs.myMatrix()[i, j] = hmatrix[i, j];

                }
            }

        }
    }

}
