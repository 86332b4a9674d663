/*
 * Loads a numeric matrix from a text file whose first two lines give the row and column counts and
 * whose other non-empty lines each hold one tab-separated row. It then exposes the matrix and its
 * sizes, prints a matrix using those sizes, and makes copies; the parameterless constructor leaves
 * every field unset for Clone to fill.
 */
using System;
using System.IO;

namespace Heuristics
{
    /// <summary>
    /// Reads the matrix file: row count, column count, then tab-separated rows.
    /// </summary>
    class ReadData : ICloneable
    {

        StreamReader sr;
        int row;
        int col;
        double[,] matrix;

        public ReadData()
        {
        }

        public ReadData(string DataFile)
        {
            // The path is fixed; DataFile is the file name inside that directory.
            sr = new StreamReader("C:\\IMRT\\\\" + DataFile);
            row = Convert.ToInt32(sr.ReadLine());
            col = Convert.ToInt32(sr.ReadLine());
            matrix = new double[row, col];
            string line;
            string[] temp;
            int j = 0;
            while (sr.EndOfStream != true)
            {
                int k = 0;
                line = sr.ReadLine();
                // A blank line is skipped before j advances, so it uses up no row index.
                if (line.Length == 0)
                {
                    continue;
                }
                temp = line.Split('\t');
                foreach (string i in temp)
                {
                    // Extra fields or rows throw IndexOutOfRangeException, and short rows keep
                    // zeros: with col = 3, the line "1\t2" fills two cells and leaves the third at
                    // 0.
                    matrix[j, k] = Convert.ToDouble(i);
                    k++;
                }
                j++;
            }
            sr.Close();
        }


        public double[,] mymat()
        {
            return matrix;
        }

        public int norow()
        {
            return row;
        }

        public int nocol()
        {
            return col;
        }

        /// <summary>
        /// The loop bounds come from this object's row and col, not from mm's own size.
        /// </summary>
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
            return Clone();
        }
        

        /// <summary>
        /// Copies the matrix but not the reader, so a clone cannot read further.
        /// </summary>
        public ReadData Clone()
        {
            ReadData read = new ReadData();
            read.col = this.col;
            // On an object made by the parameterless constructor, matrix is null and this line
            // throws NullReferenceException.
            read.matrix = (double[,])this.matrix.Clone();
            read.row = this.row;
            return read;

        }
    }


}
