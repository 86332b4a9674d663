/*
 * Enumerates every axis-aligned sub-rectangle of a matrix loaded through ReadData and selects
 * among them. The constructor makes one Rectangle per pair of row and column ranges, and each
 * Rectangle computes its own statistics. RemoveRect then drops those whose minimum is zero, and
 * the Find methods scan the list, store the winning position in a public field and return it. The
 * matrix array is the one held by ReadData and shared by reference with every Rectangle. Update
 * recomputes each rectangle's statistics from that array, so changes written through myMatrix take
 * effect after Update.
 */
using System.Linq;
using System.Collections.Generic;
namespace finalCode
{
	internal class ReadSubmatrix
	{	//READING DATA
	   
		ReadData rdata;
		
	
		//GETTING ROW AND COLUMN
		public  int rownum;
		public int colnum;

	 
		public int max;    //FOR MAXIMAL RECTANGLE
	   public int maxsize;//FOR MAXIMAL SIZE
		public double maxint;
		public int minimum;  //FOR MINIMAL INDEX
		public int LSI;  //FOR LARGEST SAME INTENSITY RECTANGLES
		double min;
		double maxintensity;
		
		List<Rectangle> rectangles = new List <Rectangle> ();
		
		public bool adj1;
		public bool adj2;
		
	#region build list of rectangles
		/// <summary>
		/// For an R by C matrix this makes R(R+1)/2 times C(C+1)/2 rectangles; for example, a 3 by
		/// 4 matrix gives 6 times 10, which is 60, and each rectangle scans its cells several
		/// times.
		/// </summary>
		public ReadSubmatrix(string datafile)
		{
			rdata=new ReadData(datafile);
			rownum = rdata.norow();
			colnum = rdata.nocol();
			for(int i=0; i<rownum; i++)
			{
				for(int j=0; j<colnum; j++)
				{ 
					for(int k=i; k<rownum; k++)
					{
						for(int l=j; l<colnum; l++)
						{ 
							// The arguments are in the order (xi, xf, yi, yf), so i..k is the row
							// range and j..l is the column range.
							Rectangle rectofmatrix= new Rectangle(i,k,j,l,rdata);
							rectangles.Add(rectofmatrix);
						}
					}
				}
				
				
				}
			
		}

          #endregion
		
	
		#region removing rectangles with minimum intensity 0
		public void RemoveRect()
		{
			// The index only advances when nothing is removed, because RemoveAt shifts the later
			// elements down into position a.
			for(int a=0; a<rectangles.Count; )
			{
				if (rectangles.ElementAt (a).minofrect == 0.0)
				{
					rectangles.RemoveAt(a);
				}
				else a++;
			}
		}
		#endregion


		#region check for adjacency
		/// <summary>
		/// This returns true only when rectangle j directly follows rectangle i. With the same
		/// column span and j's first row just after i's last row, adj1 is set. With the same row
		/// span and j's first column just after i's last column, adj2 is set. The reverse order is
		/// not tested.
		/// </summary>
		public bool IsAdjacent(int i, int j)
		{
			if (rectangles[i].yi == rectangles[j].yi && rectangles[i].yf == rectangles[j].yf && rectangles[j].xi - rectangles[i].xf == 1)
			{
				adj1= true;
				adj2=false;
				return true;
			}
			if (rectangles[i].xi == rectangles[j].xi && rectangles[i].xf == rectangles[j].xf && rectangles[j].yi - rectangles[i].yf == 1)
			{
				adj1= false;
				adj2=true;
				return true;
			}
			adj1= false;
			adj2=false;
			return false;
		}
		#endregion


		#region find maximal rectangle
		/// <summary>
		/// The strict comparison keeps the earliest rectangle on ties. An empty list returns 0.
		/// </summary>
		public int FindMax()
		{   
			max = 0;  //initializing
			for (int i = 0; i < rectangles.Count; i++)
			{	
				if (rectangles.ElementAt(i).indexofrect > rectangles.ElementAt(max).indexofrect)
				{	
					max = i;
				}
			}
			return max;
		}
		#endregion

		#region finding rectangle with maximal size
		public int FindMaxSize()
		{
			maxsize=0;  //initializing
			for (int i = 0; i < rectangles.Count; i++)
			{	
				if (rectangles.ElementAt(i).size > rectangles.ElementAt(maxsize).size)
				{	
					maxsize = i;
				}
			}
			return maxsize;
		}
		#endregion
		

		#region finding rectangle with maximal intensity
		/// <summary>
		/// This scans the whole matrix rather than the rectangle list. Starting from 0.0 means a
		/// matrix with no positive value yields 0.
		/// </summary>
		public double FindMaxIntensity()
		{
			maxint=0.0; //initializing
			for (int i = 0; i < rownum; i++)
			{
				for (int j = 0; j < colnum; j++)
				{
					if (myMatrix()[i,j] > maxint)
					{
						maxint = myMatrix()[i,j];
					}
				}
			}
			return maxint;
		}
		#endregion


		#region find minimal rectangle
		public int FindMin()
		{
			minimum = 0;   //initializing
			for (int i = 0; i < rectangles.Count; i++)
			{
				if (rectangles.ElementAt(i).indexofrect < rectangles.ElementAt(minimum).indexofrect)
				{	
					minimum = i;
	 			}
			}
			return minimum;
		}
		#endregion


		#region find largest rectangle with same intensity values
		/// <summary>
		/// A rectangle replaces the current choice only if it is flagged sameint and strictly
		/// larger, so 0 is returned when no such rectangle beats the one at position 0.
		/// </summary>
		public int FindLargeSameIntensity()
		{
			LSI = 0;   //initializing
			for (int i = 0; i < rectangles.Count; i++)
			{
			 	if (rectangles[i].sameint && rectangles[i].size > rectangles[LSI].size)
			 	{	
					LSI = i;
				} 
			}
			return LSI;
		}	
		#endregion

		#region update values of rectangle
		/// <summary>
		/// The order matters: UpdateSameIntensity reads the min and max set by the two calls before
		/// it, and UpdateIndex reads minofrect.
		/// </summary>
		public void Update()
		{
			UpdateSbm();
			UpdateMin();
			UpdateMax();
			UpdateSameIntensity();
			UpdateIndex();
		}
		#endregion

	   
		#region update sub-matrix of each rectangle
		/// <summary>
		/// This refills each rectangle's existing sbmofrect array in place. Here p is the row
		/// offset and q the column offset within that array, and q is reset for every row.
		/// </summary>
		public void UpdateSbm()
		{
			for (int i = 0; i < rectangles.Count; i++)
			{
				int p= 0;
				int q= 0;
				for (int j = rectangles[i].xi; j <= rectangles[i].xf; p++ , j++)
				{
					for (int k = rectangles[i].yi; k <= rectangles[i].yf; q++ , k++)
					{
						rectangles[i].sbmofrect[p, q] = myMatrix()[j, k];
					}
					q=0;
				}
			}
		}
		#endregion


		#region update minimum of each rectnagle
		public void UpdateMin()
		{
			for (int i = 0; i < rectangles.Count; i++)
			{
				// The minimum is seeded with the rectangle's top-left cell, so the result is
				// always a value inside the rectangle.
				min = myMatrix()[rectangles[i].xi, rectangles[i].yi];
				for (int j = rectangles[i].xi; j<=rectangles[i].xf; j++)
				{
					for (int k= rectangles[i].yi; k<=rectangles[i].yf; k++)
					{
						if (myMatrix()[j,k] < min)
						{	
							min = myMatrix()[j,k];
						}
					}
				}
				rectangles[i].minofrect = min;
			}
		}
		# endregion
		
		

		#region update index of rectangle
		public void UpdateIndex()
		{	
			for (int i = 0; i < rectangles.Count; i++)
			{	
				int row = rectangles[i].sbmofrect.GetLength(0);
				int col = rectangles[i].sbmofrect.GetLength(1);  
				// For example, a 2 by 3 submatrix with minimum 4 gets index 24 and size 6.
				rectangles[i].indexofrect = row * col * rectangles[i].minofrect;
				rectangles[i].size = row * col;
			}
		}
		#endregion


		#region update maximum of rectangle
		public void UpdateMax()
		{
			for (int i = 0; i < rectangles.Count; i++)
			{
				maxintensity = myMatrix()[rectangles[i].xi, rectangles[i].yi];
				for (int j = rectangles[i].xi; j <= rectangles[i].xf; j++)
				{
					for (int k = rectangles[i].yi; k <= rectangles[i].yf; k++)
					{
						if (myMatrix()[j,k] > maxintensity)
						{	
							maxintensity = myMatrix()[j,k];
						}
					}
				}
				rectangles[i].maxofrect = maxintensity;
			}
		}
   	#endregion

			
		#region update same intensity of rectangles
		public void UpdateSameIntensity()
		{
			for(int i = 0; i<rectangles.Count; i++)
			{
				// Because size is an int, the test size > 1.1 requires at least two cells, so
				// single cells are never marked sameint.
				if (rectangles[i].maxofrect == rectangles[i].minofrect && rectangles[i].size>1.1)
				{						
					rectangles[i].sameint = true;
				}
				else 
				{
					rectangles[i].sameint = false;
				}
			}
		}
      #endregion


		#region public methods
		public List <Rectangle> ListOfRectangles()
		{
			return this.rectangles;
		}
		
		/// <summary>
		/// This returns ReadData's own array, not a copy.
		/// </summary>
		public double[,] myMatrix()
		{
			return rdata.mymat();
		}

			
		#endregion
		
	}
}
