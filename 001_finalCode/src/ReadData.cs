/*
 * Loads a matrix of doubles from a text file whose first two lines give the row and column counts,
 * followed by tab-separated rows, and exposes the matrix and its dimensions. Write prints a matrix
 * to the console, and Clone builds an independent copy of the counts and values without a reader.
 */
using System;
using System.IO;
namespace finalCode
{
	class ReadData : ICloneable
	{   
		StreamReader sr;
	
			int row;
			int col;
		double[,] matrix;
		
		#region subproblem
		public ReadData()
		{
		}
		#endregion
		

		#region construct matrix from data
		public ReadData(string DataFile)
		{
			sr= new StreamReader(@"C:\IMRT\\" + DataFile);
			// The first line is read as the row count and the second as the column count; any
			// non-integer text makes Convert.ToInt32 throw.
			row = Convert.ToInt32(sr.ReadLine());
	   	  	col = Convert.ToInt32(sr.ReadLine());
	   	  	matrix = new double[row,col];
			
			
			int m =0;
			
			// Each line after the counts fills the next row, and blank lines are skipped; extra
			// lines or fields past the declared size throw IndexOutOfRangeException.
			while (!sr.EndOfStream)
			{
				int n =0;
				string s =sr.ReadLine();
				if (s.Length == 0)
					continue;
				string[] stemp = s.Split('\t');
				foreach (string item in stemp)
				{
					matrix[m,n]= Convert.ToDouble(item);
					n= n + 1;
				}
				m= m+1;
			}
			sr.Close();
		}
		#endregion
		

		#region public methods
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
		#endregion
		
		
		#region writing data
		/// <summary>
		/// The loop bounds come from this instance's row and col, not from mm, so mm must be at
		/// least row by col.
		/// </summary>
		public void Write(double[,] mm)
		{
			for (int i = 0; i <row; i++)
			{
				for (int j = 0; j < col; j++)
				{
					Console.Write(mm[i,j]);
					Console.Write('\t');
				}
				Console.WriteLine();
			}
		}
		#endregion
		object ICloneable.Clone()
		{
			return this.Clone ();
		}
		
		#region ReadData cloning
		public ReadData Clone()
		{
			// The copy's reader stays null; cloning the double array gives the copy its own
			// values.
			ReadData copy = new ReadData();
			copy.col= this.col;
			copy.matrix= (double[,])this.matrix.Clone ();
			copy.row= this.row;
			return copy;
		}
		#endregion
	}
}
