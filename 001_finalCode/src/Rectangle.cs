/*
 * Represents one block of the matrix held by a ReadData, covering rows xi..xf and columns yi..yf
 * inclusive. The constructor computes, in order, a full-size 0/1 mask, the minimum, the maximum, a
 * copy of the block, the size with its index (size times minimum), and the same-intensity flag.
 * Index must follow Minimum, and SameIntensity needs the minimum, maximum and size. The
 * bounding-box methods test the rectangle against a box or a single point.
 */
using System;
namespace finalCode
{
	internal class Rectangle : ICloneable
	{      
		/// <summary>
		/// xi and xf bound rows, and yi and yf bound columns; both ranges are inclusive.
		/// </summary>
		public int xi;
		public int yi;
		public int xf;
		public int yf;
		
		public BoundingBox box;	
		
		/// <summary>
		/// m and n hold the last point passed to checkBBox2.
		/// </summary>
		public int m;
		public int n;	
		
		ReadData read;
		
		public   int[,] binaryMatrix;    //Binary mask of rectangle within the matrix
		public double minofrect;         //Minimum intensity value of rectangle
		public double maxofrect;
		public double[,] sbmofrect;		  //Submatrix of each rectangle
		public  double indexofrect;        //Index of each rectangle (minimum intensity * area(i.e. size))
		public int size;				  //size of points of rectangle's submatrix
		public bool sameint;        // to check wether the same intensity factor
		
		#region rectangle class
		public Rectangle() 
		{
		}
		#endregion
		

		#region constructor for rectangle
		public Rectangle (int xi_, int xf_, int yi_, int yf_, ReadData reader_)
		{   
		   box = new BoundingBox();
		   
		   
			read= reader_;
			xi=xi_;
			xf=xf_;
			yi=yi_;
			yf=yf_;
			  binMatrix ();
			  Minimum();
			  Maximum();
			  Submatrix();
			  Index();
			  SameIntensity();
		}
		#endregion


		#region index of each rectangle
		public void Index()
		{
			int row= (xf-xi+1);
			int col =(yf-yi+1);
				size= row*col;
				// For example, rows 1..2 and columns 0..2 give a size of 2 times 3, which is 6;
				// with a minimum of 5 the index is 30.
				indexofrect= row*col* minofrect;
		}
		#endregion
		
		
		#region submatrix of each rectangle
		public void Submatrix ()
		{
		    sbmofrect= new double [(xf-xi+1),(yf-yi+1)];
			int p= 0;
			int q= 0;
			for (int i =xi; i<=xf;p=p+1, i=i+1)
			{
				for (int j =yi; j<=yf;q=q+1, j=j+1)
				{
					sbmofrect[p,q] = read.mymat()[i,j];
				}
				q=0;
			}
		}
		#endregion
		
		#region each rectangle as binary matrix
		public  int [,] binMatrix() 
		{
			// The mask has the whole matrix's dimensions, and cells outside the rectangle keep the
			// default 0.
			binaryMatrix = new int [read.norow() ,read.nocol() ];
			for (int i = xi; i<=xf; i++)
			{
				for (int j = yi; j <= yf; j++)
				{
					binaryMatrix [i,j]= 1;
				}
			}
			
		   return  binaryMatrix;
		}
		        
		#endregion

		#region find minimum intensity of a rectangle
		public double Minimum()
		{
			// Seeding with MaxValue guarantees the first cell replaces it.
			minofrect = double.MaxValue;
			for (int i = xi; i <= xf; i++)
			{
				for (int  j = yi; j<= yf; j++)
				{
					if (read.mymat()[i,j] < minofrect)
					minofrect = read.mymat()[i,j];
				}
			}
			return this.minofrect; 
		}
		#endregion



		#region find maximum intensity
		public double Maximum()
		{
			maxofrect = double.MinValue;
			for (int i = xi; i <= xf; i++)
			{
				for (int  j = yi; j<= yf; j++)
				{
					if (read.mymat()[i,j] > maxofrect)
					maxofrect = read.mymat()[i,j];
				}
			}
			return this.maxofrect; 
		}
		#endregion



		#region same intensity
		public void SameIntensity()
		{
			// This method only ever sets the flag to true; otherwise it keeps its default value of
			// false.
			if (maxofrect == minofrect && size>1.1)
			{
				sameint= true;
			}
		}
		#endregion


	
		#region checking bounding boxes
		public bool checkBBox1(BoundingBox box1)
		{
		    // This overwrites this rectangle's box with box1 before the test, so the change
		    // remains after the call.
		    box= box1;
			if(yf<=box.l-1 && yi>=box.r+1 && xf<=box.d-1 && xi>=box.u+1)
			{
				return true;
			}
			return false;
						
		}

		/// <summary>
		/// Returns true when row m_ and column n_ fall inside the inclusive bounds, and records
		/// that point in m and n.
		/// </summary>
		public bool checkBBox2(int m_, int n_)
		{
			m=m_;
			n=n_;
			if (yi<=n && n<= yf && xi <= m && m <= xf )
			{
				return true;
			}
			return false;
		}

		#endregion
		
		object ICloneable.Clone()
		{
			return this.Clone ();
		}
		
		#region Rectangle cloning
		public Rectangle Clone()
		{
			Rectangle copy= new Rectangle();
			copy.binaryMatrix= (int [,]) this.binaryMatrix.Clone ();
			copy.box = this.box.Clone ();
			copy.indexofrect = this.indexofrect;
			copy.minofrect= this.minofrect;
			copy.m= this.m;
			copy.n= this.n;
			// Cloning the reader gives the copy its own matrix values, so later writes to the
			// shared matrix are not seen by the copy.
			copy.read = this.read.Clone ();
			copy.sbmofrect= (double[,])this.sbmofrect.Clone ();
			copy.size = this.size;
			copy.maxofrect= this.maxofrect;
			copy.sameint= this.sameint;
			copy.xf= this.xf;
			copy.xi= this.xi;
			copy.yf= this.yf;
			copy.yi= this.yi;
			return copy;
		}
		#endregion
	}
}
