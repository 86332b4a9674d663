/*
 * Loads a numeric matrix from a text file whose first two lines give the row and column counts and
 * whose later lines hold tab-separated values, one matrix row per line. The constructor does all
 * the reading and closes the reader, after which the accessors expose the array and its sizes, and
 * Clone yields a copy with its own array.
 */
using System;

namespace finalCode
{
    class ReadData:ICloneable
    {
        private System.IO.StreamReader sr;
        private int row;
        private int col;
        private double[,] matrix;
        public ReadData()
        {
        }
        public ReadData(string DataFile)
        {

            // DataFile is a name inside a fixed folder, not a full path.
            sr = new System.IO.StreamReader(@"C:\IMRT\\" + DataFile);
                  

            // Convert.ToInt32 throws unless both header lines are integers, so the counts must
            // come first.
            row = Convert.ToInt32(sr.ReadLine());
            col = Convert.ToInt32(sr.ReadLine());
            matrix = new double[row,col];
            string s;
            string[] s1;
            int count = 0;           
            // Each remaining line fills the next matrix row, and blank lines are skipped, so there
            // must be no more than row data lines and col fields per line, or the index goes out
            // of range.
            while (!sr.EndOfStream)
            {
                int count2=0;
                s = sr.ReadLine();
                if (s.Length == 0)
                {
                    continue;
                }
                s1 = s.Split('\t');
               
                foreach (string n in s1)
                {
                    matrix[count, count2] = Convert.ToDouble(n);
                    count2++;
               }
                count++;
            }
            sr.Close();
        }

        /// <summary>
        /// Returns the stored array itself, so a caller's edits change this object's data.
        /// </summary>
        public double[,] mymat()
        {
            return matrix;
        }

        public int norow ()
        {
            return row;
        }
        public int nocol()
        {
            return col;
        }

        /// <summary>
        /// The bounds come from this object's row and col, not from mm, so mm must be at least row
        /// by col.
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
        /// The array is copied, so edits to the clone leave this one unchanged; the reader field is
        /// not carried over.
        /// </summary>
        public ReadData Clone()
        {
            ReadData temp = new ReadData();
            temp.col = col;
            temp.matrix = (double[,])matrix.Clone();
            temp.row = row;
            return temp;
        }


    }
}
