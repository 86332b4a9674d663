using System;
using System.IO;

namespace DefaultCBC
{
    class ReadData:ICloneable
    {
        private StreamReader sr;
        private int row;
        private int col;
        private double[,] matrix;

        //default constructors
        public ReadData() { }

        //constructor reads in the textfile given and splits them by rows and columns
        public ReadData(string DataFile)
        {
            // The file is opened from a fixed directory.
            sr = new StreamReader(@"C:\IMRT\\" + DataFile);

            //first line of file gives number of rows
            row = Convert.ToInt32(sr.ReadLine());

            //Second line gives number of columns
            col = Convert.ToInt32(sr.ReadLine());
            //intialize the matrix
            matrix = new double[row, col];

            string textline;
            string[] textrow;


            // k counts data lines, and blank lines are skipped; a file with more lines than the
            // row count makes the matrix index throw.
            int k = 0;

            //outer while loop reads the rest of the lines
            while (!sr.EndOfStream)
            {

                int m = 0;
                textline = sr.ReadLine();
                if (textline.Length == 0)
                {
                    continue;
                }

                //using the \t as a delimiter, each column gets broken apart and added to an string array

                textrow = textline.Split('\t');

                //This array is then read and converted and recorded onto the matrix according to it's indexes(rows and col)

                foreach (string j in textrow)
                {
                    matrix[k, m] = Convert.ToDouble(j);
                    m++;
                }
                k++;


            }
            sr.Close();

        }

        // Returns the required matrix
        public double[,] mymat()
        {
            return matrix;
        }

        // returns number of rows
        public int norow()
        {
            return row;
        }

        // returns number of columns
        public int nocol()
        {
            return col;
        }

        //Writes and prints8 the matrix -- mainly used for testing.
        public void Write(double[,] mm)
        {
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    Console.Write(mm[i, j]);
                    Console.Write('\t');
                }
                Console.WriteLine();
            }

        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public ReadData Clone()
        {
            // The copy has no reader and holds its own copy of the matrix, so changes to it do not
            // affect the source.
            ReadData clone = new ReadData();
            clone.col = this.col;
            clone.matrix = (double[,])this.matrix.Clone();
            clone.row = this.row;
            return clone;
        }
    }
}
