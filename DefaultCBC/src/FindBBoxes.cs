/*
 * For each nonzero cell of a grid, finds the distinct boxes whose sides lie where scans from that
 * cell stop at a smaller value. FBBoxes copies the input into the grid held by crs, snapshots it
 * into matrix, calls RemoveRect on crs, then for each nonzero snapshot cell runs CallBBoxFinder,
 * RemoveBBoxes and ConvertListToArrayList in that order. The 24 finders share the working cell in
 * matrix, the probe fields a, b, c and e, and the restore value x, so they must run one after
 * another. matrixofBBoxList and numb hold results only after FBBoxes returns.
 */
namespace DefaultCBC
{
    using System.Collections;
    using System.Collections.Generic;

/// <summary>
/// For each nonzero cell, derives up to 24 bounding boxes by growing in the four directions in
/// every order. Each probe lowers the cell's working value, so the order of probes changes the
/// result.
/// </summary>
internal class FindBBoxes
	{
		/// <summary>
		/// Boxes for the cell being processed; filled by CallBBoxFinder and emptied again before
		/// the next cell.
		/// </summary>
		private System.Collections.Generic.List<BoundingBox> bboxes = new System.Collections.Generic.List<BoundingBox>();
		private ReadSubmatrix crs;
		/// <summary>
		/// One list per cell; positions of zero cells are never assigned and stay null.
		/// </summary>
		public System.Collections.ArrayList[,] matrixofBBoxList;
		/// <summary>
		/// Working copy that the probes lower and the finders restore; it is the grid every
		/// comparison reads.
		/// </summary>
		private double[,] matrix;
		/// <summary>
		/// Last results of right, up, left and down in that order; as fields they keep their value
		/// between calls.
		/// </summary>
		private int a;
		private int b;
		private int c;
		private int e;
		private double x;
		public int numb = 0;
		/// <summary>
		/// Staging list that is cloned into matrixofBBoxList and then cleared.
		/// </summary>
		private System.Collections.ArrayList mb = new System.Collections.ArrayList();
		/// <summary>
		/// FBBoxes takes its row and column counts from the grid built here.
		/// </summary>
		public FindBBoxes(string df)
		{
			this.crs = new ReadSubmatrix(df);
		}
		public void FBBoxes(double[,] mymat)
		{
			// mymat must be at least rownum by colnum, or the copy throws.
			for (int i = 0; i < this.crs.rownum; i++)
			{
				for (int j = 0; j < this.crs.colnum; j++)
				{
					this.crs.myMatrix()[i, j] = mymat[i, j];
				}
			}
			this.matrixofBBoxList = new System.Collections.ArrayList[this.crs.rownum, this.crs.colnum];
			this.matrix = new double[this.crs.rownum, this.crs.colnum];
			// Boxes are computed on a copy of the matrix taken before RemoveRect. The value x read
			// from crs is used afterwards to restore the probed cell.
			this.matrix = (double[,])this.crs.myMatrix().Clone();
			// Runs after the clone, so whatever it changes in crs's grid does not reach matrix.
			this.crs.RemoveRect();
			// Reset so that a second call does not add to the previous total.
			this.numb = 0;
			for (int i = 0; i < this.crs.rownum; i++)
			{
				for (int j = 0; j < this.crs.colnum; j++)
				{
					// Tests the snapshot, so a cell that is zero only in crs's grid is still
					// processed.
					if (this.matrix[i, j] != 0.0)
					{
						this.x = this.crs.myMatrix()[i, j];
						this.CallBBoxFinder(i, j);
						this.RemoveBBoxes(this.bboxes);
						// numb totals the unique boxes over all cells and sets the size of
						// SolveModel.yeqn.
						this.numb += this.bboxes.Count;
						this.ConvertListToArrayList(i, j);
						// Cloned before mb is cleared, so each cell keeps its own list.
						this.matrixofBBoxList[i, j] = (System.Collections.ArrayList)this.mb.Clone();
						this.mb.Clear();
						this.bboxes.Clear();
					}
				}
			}
		}
		/// <summary>
		/// r and s are unused; the boxes are appended in the order CallBBoxFinder produced them.
		/// </summary>
		public void ConvertListToArrayList(int r, int s)
		{
			for (int i = 0; i < this.bboxes.Count; i++)
			{
				this.mb.Add(this.bboxes.ToArray()[i]);
			}
		}
		/// <summary>
		/// Removes duplicates that have the same four sides and keeps the first occurrence. k is
		/// not advanced after a removal, because the next item shifts into place.
		/// </summary>
		public void RemoveBBoxes(System.Collections.Generic.List<BoundingBox> list)
		{
			// For boxes A, B, A, A: at i = 0, k passes B, removes the A at 2, then the A that
			// shifted into 2, leaving A, B.
			for (int i = 0; i < list.Count - 1; i++)
			{
				int k = i + 1;
				while (k < list.Count)
				{
					// Only the four sides are compared; boxes with equal sides count as one.
					if (list[i].d == list[k].d && list[i].l == list[k].l && list[i].r == list[k].r && list[i].u == list[k].u)
					{
						list.RemoveAt(k);
					}
					else
					{
						k++;
					}
				}
			}
		}
		/// <summary>
		/// Appends to the field without clearing it first; FBBoxes ignores the return value and
		/// reads the same field.
		/// </summary>
		public System.Collections.Generic.List<BoundingBox> CallBBoxFinder(int r, int s)
		{
			this.bboxes.Add(this.BBoxFinder1(r, s));
			this.bboxes.Add(this.BBoxFinder2(r, s));
			this.bboxes.Add(this.BBoxFinder3(r, s));
			this.bboxes.Add(this.BBoxFinder4(r, s));
			this.bboxes.Add(this.BBoxFinder5(r, s));
			this.bboxes.Add(this.BBoxFinder6(r, s));
			this.bboxes.Add(this.BBoxFinder7(r, s));
			this.bboxes.Add(this.BBoxFinder8(r, s));
			this.bboxes.Add(this.BBoxFinder9(r, s));
			this.bboxes.Add(this.BBoxFinder10(r, s));
			this.bboxes.Add(this.BBoxFinder11(r, s));
			this.bboxes.Add(this.BBoxFinder12(r, s));
			this.bboxes.Add(this.BBoxFinder13(r, s));
			this.bboxes.Add(this.BBoxFinder14(r, s));
			this.bboxes.Add(this.BBoxFinder15(r, s));
			this.bboxes.Add(this.BBoxFinder16(r, s));
			this.bboxes.Add(this.BBoxFinder17(r, s));
			this.bboxes.Add(this.BBoxFinder18(r, s));
			this.bboxes.Add(this.BBoxFinder19(r, s));
			this.bboxes.Add(this.BBoxFinder20(r, s));
			this.bboxes.Add(this.BBoxFinder21(r, s));
			this.bboxes.Add(this.BBoxFinder22(r, s));
			this.bboxes.Add(this.BBoxFinder23(r, s));
			this.bboxes.Add(this.BBoxFinder24(r, s));
			return this.bboxes;
		}
		/// <summary>
		/// Scans toward column 0 for the first cell smaller than the current working value and
		/// subtracts that cell from the working value. It returns that column, or -1 when nothing
		/// is smaller. The name does not match the direction of the scan.
		/// </summary>
		public int right(int m, int n)
		{
			// Column 0 has nothing to its left, so -1 marks the grid edge.
			if (n == 0)
			{
				this.a = -1;
			}
			else
			{
				for (int i = 1; i <= n; i++)
				{
					// Strictly smaller only; an equal value does not stop the scan.
					if (this.matrix[m, n - i] < this.matrix[m, n])
					{
						this.matrix[m, n] -= this.matrix[m, n - i];
						this.a = n - i;
						break;
					}
					// Reached column 0 with nothing smaller: n - i - 1 is -1.
					if (n - i == 0)
					{
						this.a = n - i - 1;
						break;
					}
				}
			}
			return this.a;
		}
		/// <summary>
		/// Mirrors right toward higher columns. It returns colnum when nothing smaller is found.
		/// </summary>
		public int left(int m, int n)
		{
			// The last column has nothing to its right, so colnum marks the edge.
			if (n == this.crs.colnum - 1)
			{
				this.c = this.crs.colnum;
			}
			else
			{
				// The bound lets n + i reach colnum - 1; e.g. colnum 4 and n = 1 check columns 2
				// and 3, and with no smaller value c becomes 4.
				for (int i = 1; i < this.crs.colnum - n; i++)
				{
					if (this.matrix[m, n + i] < this.matrix[m, n])
					{
						this.matrix[m, n] -= this.matrix[m, n + i];
						this.c = n + i;
						break;
					}
					if (n + i == this.crs.colnum - 1)
					{
						this.c = n + i + 1;
						break;
					}
				}
			}
			return this.c;
		}
		/// <summary>
		/// Scans toward row 0 and returns -1 when nothing is smaller. Like the other probes, it
		/// lowers matrix[m,n].
		/// </summary>
		public int up(int m, int n)
		{
			// Row 0 has nothing above, so -1 marks the edge.
			if (m == 0)
			{
				this.b = -1;
			}
			else
			{
				for (int i = 1; i <= m; i++)
				{
					if (this.matrix[m - i, n] < this.matrix[m, n])
					{
						this.matrix[m, n] -= this.matrix[m - i, n];
						this.b = m - i;
						break;
					}
					// Reached row 0 with nothing smaller: m - i - 1 is -1.
					if (m - i == 0)
					{
						this.b = m - i - 1;
						break;
					}
				}
			}
			return this.b;
		}
		/// <summary>
		/// Scans toward higher rows and returns rownum when nothing is smaller.
		/// </summary>
		public int down(int m, int n)
		{
			// The last row has nothing below, so rownum marks the edge.
			if (m == this.crs.rownum - 1)
			{
				this.e = this.crs.rownum;
			}
			else
			{
				// Checks rows m + 1 through rownum - 1; with no smaller value e becomes rownum.
				for (int i = 1; i < this.crs.rownum - m; i++)
				{
					if (this.matrix[m + i, n] < this.matrix[m, n])
					{
						this.matrix[m, n] -= this.matrix[m + i, n];
						this.e = m + i;
						break;
					}
					if (m + i == this.crs.rownum - 1)
					{
						this.e = m + i + 1;
						break;
					}
				}
			}
			return this.e;
		}
		/// <summary>
		/// Order right, up, left, down. Each later probe compares against the value already lowered
		/// by the earlier ones.
		/// </summary>
		public BoundingBox BBoxFinder1(int m, int n)
		{
			int r = this.right(m, n);
			int u = this.up(m, n);
			int l = this.left(m, n);
			int d = this.down(m, n);
			// The constructor arguments are the right, left, up and down results in that order.
			BoundingBox result = new BoundingBox(r, l, u, d);
			// Restores the probed cell, because each probe lowered it. Without this step the next
			// finder would start from a reduced value.
			this.matrix[m, n] = this.x;
			return result;
		}
		/// <summary>
		/// Same first two probes as BBoxFinder1, so r and u match that box and only l and d can
		/// differ.
		/// </summary>
		public BoundingBox BBoxFinder2(int m, int n)
		{
			int r = this.right(m, n);
			int u = this.up(m, n);
			int d = this.down(m, n);
			int l = this.left(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		/// <summary>
		/// Shares only its first probe with BBoxFinder1 and BBoxFinder2.
		/// </summary>
		public BoundingBox BBoxFinder3(int m, int n)
		{
			int r = this.right(m, n);
			int l = this.left(m, n);
			int u = this.up(m, n);
			int d = this.down(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder4(int m, int n)
		{
			int r = this.right(m, n);
			int l = this.left(m, n);
			int d = this.down(m, n);
			int u = this.up(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder5(int m, int n)
		{
			int r = this.right(m, n);
			int d = this.down(m, n);
			int u = this.up(m, n);
			int l = this.left(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder6(int m, int n)
		{
			int r = this.right(m, n);
			int d = this.down(m, n);
			int l = this.left(m, n);
			int u = this.up(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		/// <summary>
		/// Up first. Example: cell 7 at (1,1), 4 at (1,0), 5 at (0,1). Up stops at 5 and leaves 2,
		/// then right finds 4 not below 2 and returns -1: r = -1, u = 0. BBoxFinder1 instead gets r
		/// = 0, u = -1.
		/// </summary>
		public BoundingBox BBoxFinder7(int m, int n)
		{
			int u = this.up(m, n);
			int r = this.right(m, n);
			int l = this.left(m, n);
			int d = this.down(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder8(int m, int n)
		{
			int u = this.up(m, n);
			int r = this.right(m, n);
			int d = this.down(m, n);
			int l = this.left(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder9(int m, int n)
		{
			int u = this.up(m, n);
			int l = this.left(m, n);
			int r = this.right(m, n);
			int d = this.down(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder10(int m, int n)
		{
			int u = this.up(m, n);
			int l = this.left(m, n);
			int d = this.down(m, n);
			int r = this.right(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder11(int m, int n)
		{
			int u = this.up(m, n);
			int d = this.down(m, n);
			int r = this.right(m, n);
			int l = this.left(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder12(int m, int n)
		{
			int u = this.up(m, n);
			int d = this.down(m, n);
			int l = this.left(m, n);
			int r = this.right(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		/// <summary>
		/// Left first, so l matches BBoxFinder14 to BBoxFinder18.
		/// </summary>
		public BoundingBox BBoxFinder13(int m, int n)
		{
			int l = this.left(m, n);
			int r = this.right(m, n);
			int u = this.up(m, n);
			int d = this.down(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder14(int m, int n)
		{
			int l = this.left(m, n);
			int r = this.right(m, n);
			int d = this.down(m, n);
			int u = this.up(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder15(int m, int n)
		{
			int l = this.left(m, n);
			int u = this.up(m, n);
			int r = this.right(m, n);
			int d = this.down(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder16(int m, int n)
		{
			int l = this.left(m, n);
			int u = this.up(m, n);
			int d = this.down(m, n);
			int r = this.right(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder17(int m, int n)
		{
			int l = this.left(m, n);
			int d = this.down(m, n);
			int r = this.right(m, n);
			int u = this.up(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder18(int m, int n)
		{
			int l = this.left(m, n);
			int d = this.down(m, n);
			int u = this.up(m, n);
			int r = this.right(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		/// <summary>
		/// Down first; the six finders from here on all start with down and share d.
		/// </summary>
		public BoundingBox BBoxFinder19(int m, int n)
		{
			int d = this.down(m, n);
			int r = this.right(m, n);
			int u = this.up(m, n);
			int l = this.left(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder20(int m, int n)
		{
			int d = this.down(m, n);
			int r = this.right(m, n);
			int l = this.left(m, n);
			int u = this.up(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder21(int m, int n)
		{
			int d = this.down(m, n);
			int u = this.up(m, n);
			int r = this.right(m, n);
			int l = this.left(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder22(int m, int n)
		{
			int d = this.down(m, n);
			int u = this.up(m, n);
			int l = this.left(m, n);
			int r = this.right(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		public BoundingBox BBoxFinder23(int m, int n)
		{
			int d = this.down(m, n);
			int l = this.left(m, n);
			int r = this.right(m, n);
			int u = this.up(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			this.matrix[m, n] = this.x;
			return result;
		}
		/// <summary>
		/// The last order, down, left, up, right; together the finders cover each of the 24 orders
		/// once.
		/// </summary>
		public BoundingBox BBoxFinder24(int m, int n)
		{
			int d = this.down(m, n);
			int l = this.left(m, n);
			int u = this.up(m, n);
			int r = this.right(m, n);
			BoundingBox result = new BoundingBox(r, l, u, d);
			// After this last restore the cell keeps x, and probes from later cells in the same
			// row or column compare against that value.
			this.matrix[m, n] = this.x;
			return result;
		}
	}
}
