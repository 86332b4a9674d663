/*
 * Chooses a smallest set of rectangles whose binMatrix patterns, with nonnegative weights,
 * reproduce every nonzero value of the matrix read from the data file. A binary master model picks
 * rectangles under bounding-box covering rows and per-cell aggregate rows. A continuous subproblem
 * then checks whether the picked rectangles can match each nonzero cell exactly. When they can't,
 * conflict refinement and a separate dual model yield cuts that are added to the master before it
 * is solved again. All three models number the nonzero cells in the same row-major order, and the
 * selection vector vy ties them together.
 */
namespace DefaultCBC
{
	internal class SolveModel
	{
		/// <summary>
		/// Opened in append mode by the constructor and closed in its finally block, so nothing can
		/// be written to it after construction.
		/// </summary>
		public System.IO.StreamWriter sw;
		public ReadSubmatrix rs;
		public FindBBoxes fb;
		public Heuristic hr;
		public ReadData redata;
		private BoundingBox box;
		public ILOG.CPLEX.Cplex master;
		public ILOG.CPLEX.Cplex subproblem;
		public ILOG.CPLEX.Cplex dual;
		/// <summary>
		/// One binary master variable per rectangle; index k matches ListOfRectangles()[k], x[k]
		/// and u[l+k].
		/// </summary>
		public ILOG.Concert.INumVar[] y;
		/// <summary>
		/// Nonnegative weight of rectangle k in the subproblem; Solvesubproblem switches its upper
		/// bound between 0 and unbounded.
		/// </summary>
		public ILOG.Concert.INumVar[] x;
		/// <summary>
		/// Entries 0..l-1 are free duals of the nonzero cells in row-major order; entries
		/// l..l+Count-1 are nonnegative duals tied to each rectangle's upper bound.
		/// </summary>
		public ILOG.Concert.INumVar[] u;
		public double[] vx;
		public double[] vy;
		/// <summary>
		/// Only overwritten after an Optimal dual solve, so after a failed solve it still holds the
		/// previous values.
		/// </summary>
		public double[] vu;
		/// <summary>
		/// Per-u marker for FindDualCuts: an entry at 0.99 or more makes Solvedual fix that u to
		/// zero.
		/// </summary>
		public double[] co;
		public ILOG.Concert.IConstraint[] yeqn;
		public System.Collections.Generic.List<ILOG.Concert.IConstraint> aggeqn;
		/// <summary>
		/// Entries 0..l-1 hold the cell equalities; RefConflict fills l..l+Count-1 with the x
		/// upper-bound constraints, so conflict[] uses the same indices.
		/// </summary>
		public ILOG.Concert.IConstraint[] xeqn;
		public ILOG.Concert.IConstraint[] ueqn;
		public ILOG.Concert.IConstraint[] eqn;
		public ILOG.Concert.IObjective obj1;
		public ILOG.Concert.IObjective obj3;
		public ILOG.Concert.IObjective obj2;
		/// <summary>
		/// Number of nonzero cells; also the offset where rectangle entries start in u, xeqn, prefs
		/// and co.
		/// </summary>
		public int l = 0;
		private int q = 0;
		private double gap;
		private double[] prefs;
		public ILOG.CPLEX.Cplex.ConflictStatus[] conflict;
		private int yeqnum = 0;
		/// <summary>
		/// Tick counts of the start and of the end of the last loop iteration; cbcAlgorithm
		/// compares their difference with its time limit.
		/// </summary>
		public long TicksS;
		public long TicksC;
		public System.DateTime TimerS;
		public System.DateTime TimerC;
		/// <summary>
		/// Best feasible master objective and best master bound; cbcAlgorithm stops once they are
		/// within 0.1.
		/// </summary>
		private double UB = double.MaxValue;
		private double LB = double.MinValue;
		public bool masteragg = false;
		public bool masterbbox = false;
		public bool DualModelUsed = false;
		/// <summary>
		/// c counts iterations with a feasible subproblem and d counts all iterations; both are
		/// written to the results file.
		/// </summary>
		private int c = 0;
		private int d = 0;
		private int tempc = 0;
		/// <summary>
		/// Rows added by AddTempCuts; tempc is the index of the next one, so temp[tempc] is the row
		/// just added.
		/// </summary>
		private System.Collections.Generic.List<ILOG.Concert.IConstraint> temp = new System.Collections.Generic.List<ILOG.Concert.IConstraint>();
		public SolveModel(string dataFile)
		{
			this.sw = new System.IO.StreamWriter("C:\\RunResults\\\\defcbc_Results.txt", true);
			try
			{
				this.sw.WriteLine(dataFile);
				this.rs = new ReadSubmatrix(dataFile);
				this.redata = new ReadData(dataFile);
				this.rs.RemoveRect();
				this.fb = new FindBBoxes(dataFile);
				this.hr = new Heuristic(dataFile);
				this.fb.FBBoxes(this.rs.myMatrix());
				this.master = new ILOG.CPLEX.Cplex();
				this.subproblem = new ILOG.CPLEX.Cplex();
				this.dual = new ILOG.CPLEX.Cplex();
				this.master.SetWarning(null);
				this.subproblem.SetOut(null);
				this.subproblem.SetWarning(null);
				this.dual.SetOut(null);
				this.dual.SetWarning(null);
				this.TimerS = System.DateTime.Now;
				this.TimerC = System.DateTime.Now;
				this.TicksS = this.TimerS.Ticks;
				this.TicksC = this.TimerC.Ticks;
				this.l = 0;
				for (int i = 0; i < this.rs.rownum; i++)
				{
					for (int j = 0; j < this.rs.colnum; j++)
					{
						if (this.rs.myMatrix()[i, j] != 0.0)
						{
							this.l++;
						}
					}
				}
				// Refinement preferences aligned with xeqn: cell equalities get 100000 and
				// rectangle bound rows get 1.
				this.prefs = new double[this.l + this.rs.ListOfRectangles().Count];
				for (int k = 0; k < this.l; k++)
				{
					this.prefs[k] = 100000.0;
				}
				for (int k = this.l; k < this.l + this.rs.ListOfRectangles().Count; k++)
				{
					this.prefs[k] = 1.0;
				}
				this.y = new ILOG.Concert.INumVar[this.rs.ListOfRectangles().Count];
				this.x = new ILOG.Concert.INumVar[this.rs.ListOfRectangles().Count];
				this.u = new ILOG.Concert.INumVar[this.rs.ListOfRectangles().Count + this.l];
				this.yeqn = new ILOG.Concert.IConstraint[this.fb.numb];
				this.xeqn = new ILOG.Concert.IConstraint[this.l + this.rs.ListOfRectangles().Count];
				this.aggeqn = new System.Collections.Generic.List<ILOG.Concert.IConstraint>();
				this.eqn = new ILOG.Concert.IConstraint[this.rs.ListOfRectangles().Count];
				this.ueqn = new ILOG.Concert.IConstraint[1];
				this.vy = new double[this.rs.ListOfRectangles().Count];
				this.vx = new double[this.rs.ListOfRectangles().Count];
				this.vu = new double[this.rs.ListOfRectangles().Count + this.l];
				this.co = new double[this.l + this.rs.ListOfRectangles().Count];
				for (int j = 0; j < this.rs.ListOfRectangles().Count; j++)
				{
					this.y[j] = this.master.NumVar(0.0, 1.0, ILOG.Concert.NumVarType.Bool);
					this.y[j].Name = "y(" + j + ")";
				}
				for (int j = 0; j < this.rs.ListOfRectangles().Count; j++)
				{
					this.x[j] = this.subproblem.NumVar(0.0, double.MaxValue, ILOG.Concert.NumVarType.Float);
					this.x[j].Name = "x(" + j + ")";
				}
				for (int j = 0; j < this.l; j++)
				{
					// Cell duals come from equality rows, so their bounds span the whole double
					// range; ReSetdualBounds restores exactly these bounds.
					this.u[j] = this.dual.NumVar(double.MinValue, double.MaxValue, ILOG.Concert.NumVarType.Float);
					this.u[j].Name = "u(" + j + ")";
				}
				for (int j = this.l; j < this.rs.ListOfRectangles().Count + this.l; j++)
				{
					this.u[j] = this.dual.NumVar(0.0, double.MaxValue, ILOG.Concert.NumVarType.Float);
					this.u[j].Name = "u(" + j + ")";
				}
				// The three Set calls need the variables above to exist, and cbcAlgorithm needs
				// all three models built.
				this.Setmaster();
				this.Setsubproblem();
				this.Setdual();
				this.DualModelUsed = true;
				this.masteragg = true;
				this.masterbbox = true;
				this.c = 0;
				this.d = 0;
				// The whole solve runs inside the constructor. The results are written after
				// cbcAlgorithm returns; the stream is closed also when the constructor throws.
				this.cbcAlgorithm();
				this.sw.WriteLine("UB: {0}", this.UB);
				this.sw.WriteLine("LB: {0}", this.LB);
				this.sw.WriteLine("feasible solution counter: {0}", this.c);
				this.sw.WriteLine("overall counter: {0}", this.d);
				this.sw.WriteLine();
			}
			finally
			{
				this.sw.Close();
			}
		}
		public void Setmaster()
		{
			// Only the count is reset; yeqn must have room for every bounding box that at least
			// one rectangle covers, since fb.numb sizes it.
			this.yeqnum = 0;
			int covering = 0;
			ILOG.Concert.ILinearNumExpr linearNumExpr = this.master.LinearNumExpr();
			for (int i = 0; i < this.rs.rownum; i++)
			{
				for (int j = 0; j < this.rs.colnum; j++)
				{
					if (this.rs.myMatrix()[i, j] != 0.0)
					{
						// The loop variable l below is a rectangle index that hides the field l
						// inside this loop.
						for (int k = 0; k < this.fb.matrixofBBoxList[i, j].Count; k++)
						{
							this.box = (BoundingBox)this.fb.matrixofBBoxList[i, j][k];
							covering = 0;
							for (int l = 0; l < this.rs.ListOfRectangles().Count; l++)
							{
								if (this.rs.ListOfRectangles()[l].checkBBox1(this.box) && this.rs.ListOfRectangles()[l].checkBBox2(i, j))
								{
									linearNumExpr.AddTerm(1.0, this.y[l]);
									covering++;
								}
							}
							if (covering != 0)
							{
								this.yeqn[this.yeqnum] = this.master.AddGe(linearNumExpr, 1.0);
								this.yeqnum++;
							}
							// The expression is reused for each box, so it must be cleared here or
							// terms from one box would carry into the next row.
							linearNumExpr.Clear();
						}
					}
				}
			}
			for (int i = 0; i < this.rs.rownum; i++)
			{
				for (int j = 0; j < this.rs.colnum; j++)
				{
					if (this.rs.myMatrix()[i, j] != 0.0)
					{
						// bigM becomes the smallest nonzero binMatrix*Minimum over the rectangles
						// covering the cell. It starts at 20, so it is capped at 20.
						double bigM = 20.0;
						// Each nonzero cell gets one aggregate row, so aggeqn ends with l entries
						// in cell order.
						ILOG.Concert.ILinearNumExpr aggregate = this.master.LinearNumExpr();
						for (int k = 0; k < this.rs.ListOfRectangles().Count; k++)
						{
							if (this.rs.ListOfRectangles()[k].binMatrix()[i, j] * this.rs.ListOfRectangles()[k].Minimum() < bigM && this.rs.ListOfRectangles()[k].binMatrix()[i, j] != 0)
							{
								bigM = this.rs.ListOfRectangles()[k].binMatrix()[i, j] * this.rs.ListOfRectangles()[k].Minimum();
							}
						}
						// When value/bigM is fractional, the coefficients and right side are
						// divided by bigM and rounded up. For example, with value 5, bigM 2 and a
						// coefficient of 3, the row is ceil(1.5)=2 per such rectangle against
						// ceil(2.5)=3.
						if (System.Math.Ceiling(this.rs.myMatrix()[i, j] / bigM) - this.rs.myMatrix()[i, j] / bigM > 0.001)
						{
							for (int k = 0; k < this.rs.ListOfRectangles().Count; k++)
							{
								aggregate.AddTerm(System.Math.Ceiling(this.rs.ListOfRectangles()[k].binMatrix()[i, j] * this.rs.ListOfRectangles()[k].Minimum() / bigM), this.y[k]);
							}
							this.aggeqn.Add(this.master.AddGe(aggregate, System.Math.Ceiling(this.rs.myMatrix()[i, j] / bigM)));
						}
						else
						{
							for (int k = 0; k < this.rs.ListOfRectangles().Count; k++)
							{
								aggregate.AddTerm(this.rs.ListOfRectangles()[k].binMatrix()[i, j] * this.rs.ListOfRectangles()[k].Minimum(), this.y[k]);
							}
							this.aggeqn.Add(this.master.AddGe(aggregate, this.rs.myMatrix()[i, j]));
						}
					}
				}
			}
			// The master minimizes the number of selected rectangles, which is the value UB and LB
			// track.
			ILOG.Concert.ILinearNumExpr selectedCount = this.master.LinearNumExpr();
			for (int i = 0; i < this.rs.ListOfRectangles().Count; i++)
			{
				selectedCount.AddTerm(1.0, this.y[i]);
			}
			this.obj1 = this.master.AddMinimize(selectedCount, "number of rectangles selected");
		}
		public void Solvemaster()
		{
			this.master.Solve();
			this.vy = this.master.GetValues(this.y);
		}
		public void Setsubproblem()
		{
			this.q = 0;
			for (int i = 0; i < this.rs.rownum; i++)
			{
				for (int j = 0; j < this.rs.colnum; j++)
				{
					if (this.rs.myMatrix()[i, j] != 0.0)
					{
						ILOG.Concert.ILinearNumExpr linearNumExpr = this.subproblem.LinearNumExpr();
						for (int k = 0; k < this.rs.ListOfRectangles().Count; k++)
						{
							linearNumExpr.AddTerm(this.rs.ListOfRectangles()[k].binMatrix()[i, j], this.x[k]);
						}
						// xeqn[q] is filled in the same row-major order as u, so cell index q
						// means the same cell in the subproblem and the dual.
						this.xeqn[this.q] = this.subproblem.AddEq(linearNumExpr, this.rs.myMatrix()[i, j]);
						this.q++;
					}
				}
			}
			ILOG.Concert.ILinearNumExpr linearNumExpr2 = this.subproblem.LinearNumExpr();
			for (int i = 0; i < this.rs.ListOfRectangles().Count; i++)
			{
				// All coefficients are zero, so the subproblem only tests feasibility.
				linearNumExpr2.AddTerm(0.0, this.x[i]);
			}
			this.obj3 = this.subproblem.AddMinimize(linearNumExpr2, "total weight");
		}
		public void Solvesubproblem(double[] ry)
		{
			for (int i = 0; i < this.rs.ListOfRectangles().Count; i++)
			{
				// A value between 0.1 and 0.9 leaves the bound from the previous call unchanged;
				// bounds stay set across calls.
				if (ry[i] <= 0.1)
				{
					this.x[i].UB = 0.0;
				}
				else if (ry[i] >= 0.9)
				{
					this.x[i].UB = double.MaxValue;
				}
			}
			this.subproblem.Solve();
		}
		public void Setdual()
		{
			for (int i = 0; i < this.rs.ListOfRectangles().Count; i++)
			{
				ILOG.Concert.ILinearNumExpr linearNumExpr = this.dual.LinearNumExpr();
				int cell = 0;
				for (int j = 0; j < this.rs.rownum; j++)
				{
					for (int k = 0; k < this.rs.colnum; k++)
					{
						if (this.rs.myMatrix()[j, k] != 0.0)
						{
							// Only entries exactly equal to 1 add a term here, whereas the
							// subproblem uses the binMatrix value as the coefficient.
							if (this.rs.ListOfRectangles()[i].binMatrix()[j, k] == 1)
							{
								linearNumExpr.AddTerm(1.0, this.u[cell]);
							}
							cell++;
						}
					}
				}
				linearNumExpr.AddTerm(1.0, this.u[i + this.l]);
				// Adds the row 0 <= expression, one per rectangle, kept in eqn[i] and never
				// removed.
				this.eqn[i] = this.dual.AddLe(0.0, linearNumExpr);
			}
		}
		public void SetdualBounds(double[] cy)
		{
			// Pins to zero the bound dual of each rectangle whose cy is at least 0.9.
			for (int i = this.l; i < this.rs.ListOfRectangles().Count + this.l; i++)
			{
				if (cy[i - this.l] >= 0.9)
				{
					this.u[i].UB = 0.0;
					this.u[i].LB = 0.0;
				}
			}
		}
		public void ReSetdualBounds()
		{
			// Undoes every fixing made by Solvedual or SetdualBounds and brings back the bounds
			// set in the constructor.
			for (int i = 0; i < this.l; i++)
			{
				this.u[i].UB = double.MaxValue;
				this.u[i].LB = double.MinValue;
			}
			for (int i = this.l; i < this.rs.ListOfRectangles().Count + this.l; i++)
			{
				this.u[i].UB = double.MaxValue;
				this.u[i].LB = 0.0;
			}
		}
		public void SetNormalization(double[] cy)
		{
			int cell = 0;
			ILOG.Concert.ILinearNumExpr linearNumExpr = this.dual.LinearNumExpr();
			for (int i = 0; i < this.rs.rownum; i++)
			{
				for (int j = 0; j < this.rs.colnum; j++)
				{
					if (this.rs.myMatrix()[i, j] != 0.0)
					{
						linearNumExpr.AddTerm(this.rs.myMatrix()[i, j], this.u[cell]);
						cell++;
					}
				}
			}
			for (int i = 0; i < this.rs.ListOfRectangles().Count; i++)
			{
				if (cy[i] > 0.99)
				{
					// Only rectangles selected in cy (above 0.99) add their bound dual, weighted
					// by Minimum().
					linearNumExpr.AddTerm(this.rs.ListOfRectangles()[i].Minimum(), this.u[i + this.l]);
				}
			}
			// The row sets the cell-value combination plus selected bound terms to -1;
			// cbcAlgorithm removes it and obj2 after FindDualCuts, so the next call does not stack
			// a second row or objective.
			this.ueqn[0] = this.dual.AddEq(linearNumExpr, -1.0);
			ILOG.Concert.ILinearNumExpr linearNumExpr2 = this.dual.LinearNumExpr();
			for (int i = this.l; i < this.l + this.rs.ListOfRectangles().Count; i++)
			{
				// Bound duals of unselected rectangles cost 1 and all others cost 4.
				if (cy[i - this.l] < 0.001)
				{
					linearNumExpr2.AddTerm(1.0, this.u[i]);
				}
				else
				{
					linearNumExpr2.AddTerm(4.0, this.u[i]);
				}
			}
			this.obj2 = this.dual.AddMinimize(linearNumExpr2, "dual_soln");
		}
		public void Solvedual(double[] cy, double[] oc)
		{
			// Fixings build up across calls, because nothing here clears bounds; only
			// ReSetdualBounds does.
			for (int i = 0; i < this.rs.ListOfRectangles().Count + this.l; i++)
			{
				if (oc[i] >= 0.99)
				{
					this.u[i].UB = 0.0;
					this.u[i].LB = 0.0;
				}
			}
			this.dual.Solve();
			// When the solve is not Optimal, vu keeps its earlier values and callers check the
			// status themselves.
			if (this.dual.GetStatus() == ILOG.CPLEX.Cplex.Status.Optimal)
			{
				this.vu = this.dual.GetValues(this.u);
			}
		}
		public void FindDualCuts()
		{
			// Three passes follow, each starting from cleared markers; a pass ends at the first
			// dual solve whose status is not Optimal.
			for (int i = 0; i < this.l + this.rs.ListOfRectangles().Count; i++)
			{
				this.co[i] = 0.0;
			}
			this.Solvedual(this.vy, this.co);
			if (this.dual.GetStatus() == ILOG.CPLEX.Cplex.Status.Optimal)
			{
				this.AddDualCuts();
			}
			while (true)
			{
				for (int i = 0; i < this.l; i++)
				{
					if (this.vu[i] > 0.001 || this.vu[i] < -0.001)
					{
						// From 0 the marker becomes 1 and from 1 it becomes 4, both at or above
						// 0.99, so each nonzero cell dual is fixed to zero in the next solve.
						this.co[i] = 1.0 + 3.0 * this.co[i];
					}
				}
				this.Solvedual(this.vy, this.co);
				if (this.dual.GetStatus() != ILOG.CPLEX.Cplex.Status.Optimal)
				{
					break;
				}
				this.AddDualCuts();
			}
			for (int i = 0; i < this.l + this.rs.ListOfRectangles().Count; i++)
			{
				this.co[i] = 0.0;
			}
			// This solve only refreshes vu for the pass; no cut is taken from it.
			this.ReSetdualBounds();
			this.Solvedual(this.vy, this.co);
			while (true)
			{
				for (int i = this.l; i < this.l + this.rs.ListOfRectangles().Count; i++)
				{
					if (this.vu[i] > 0.001 || this.vu[i] < -0.001)
					{
						this.co[i] = 1.0 + 3.0 * this.co[i];
						// Only the first nonzero bound dual is fixed in each round of this pass;
						// the third pass fixes all of them at once.
						break;
					}
				}
				this.Solvedual(this.vy, this.co);
				if (this.dual.GetStatus() != ILOG.CPLEX.Cplex.Status.Optimal)
				{
					break;
				}
				this.AddDualCuts();
			}
			for (int i = 0; i < this.l + this.rs.ListOfRectangles().Count; i++)
			{
				this.co[i] = 0.0;
			}
			this.ReSetdualBounds();
			this.Solvedual(this.vy, this.co);
			while (true)
			{
				for (int i = this.l; i < this.l + this.rs.ListOfRectangles().Count; i++)
				{
					if (this.vu[i] > 0.001 || this.vu[i] < -0.001)
					{
						this.co[i] = 1.0 + 3.0 * this.co[i];
					}
				}
				this.Solvedual(this.vy, this.co);
				if (this.dual.GetStatus() != ILOG.CPLEX.Cplex.Status.Optimal)
				{
					break;
				}
				this.AddDualCuts();
			}
		}
		public void cbcAlgorithm()
		{
			this.Solvemaster();
			// A DateTime tick is 100 ns, so 18,000,000,000 ticks is 1800 seconds; TicksC is only
			// refreshed at the end of an iteration, so the last iteration may run past the limit.
			while (this.TicksC - this.TicksS <= 18000000000L)
			{
				this.d++;
				this.Solvesubproblem(this.vy);
				if (this.subproblem.IsPrimalFeasible())
				{
					// The subproblem is solved with vy from the master, so a feasible result makes
					// the master objective an achievable rectangle count.
					if (this.master.GetObjValue() < this.UB)
					{
						this.UB = this.master.GetObjValue();
					}
					this.c++;
				}
				else
				{
					// RefConflict must follow the infeasible subproblem solve, and AddConflictCuts
					// reads the conflict it stores.
					this.RefConflict();
					this.AddConflictCuts();
					if (this.DualModelUsed)
					{
						this.SetNormalization(this.vy);
						this.FindDualCuts();
						// The normalization row and dual objective are removed and the bounds are
						// reset, so the next infeasible iteration starts from the dual built by
						// Setdual.
						this.dual.Remove(this.ueqn);
						this.dual.Remove(this.obj2);
						this.ReSetdualBounds();
					}
				}
				this.Solvemaster();
				// LB keeps the largest master bound seen so far; until UB is first lowered, UB
				// minus LB overflows to infinity.
				if (this.master.BestObjValue > this.LB)
				{
					this.LB = this.master.BestObjValue;
				}
				if (this.UB - this.LB <= 0.1)
				{
					break;
				}
				this.TimerC = System.DateTime.Now;
				this.TicksC = this.TimerC.Ticks;
			}
			System.Console.WriteLine("UB: {0}", this.UB);
			System.Console.WriteLine("LB: {0}", this.LB);
			System.Console.WriteLine("feasible solution counter: {0}", this.c);
			System.Console.WriteLine("overall counter: {0}", this.d);
		}
		public void RefConflict()
		{
			for (int i = 0; i < this.rs.ListOfRectangles().Count; i++)
			{
                // UpperBound returns a constraint standing for x[i]'s bound, which lets refinement
                // treat selected and unselected rectangles as candidates.
                this.xeqn[this.l + i] = this.subproblem.UpperBound(this.x[i]);
			}
			// The conflict statuses come back in xeqn order, which AddConflictCuts relies on.
			this.subproblem.RefineConflict(this.xeqn, this.prefs);
			this.conflict = this.subproblem.GetConflict(this.xeqn);
		}
		public void AddConflictCuts()
		{
			int selected = 0;
			ILOG.Concert.ILinearNumExpr linearNumExpr = this.master.LinearNumExpr();
			for (int i = this.l; i < this.l + this.rs.ListOfRectangles().Count; i++)
			{
				// A selected rectangle in the conflict gets -1 and an unselected one gets +1. The
				// right side 1-selected cuts off the exact current pattern on those rectangles: at
				// least one must flip.
				if (this.conflict[i] == ILOG.CPLEX.Cplex.ConflictStatus.Member)
				{
					if (this.vy[i - this.l] <= 0.1)
					{
						linearNumExpr.AddTerm(1.0, this.y[i - this.l]);
					}
					else
					{
						selected++;
						linearNumExpr.AddTerm(-1.0, this.y[i - this.l]);
					}
				}
			}
			// For example, with conflict members y2 selected and y5 unselected, the row is -y2 +
			// y5 >= 0, which the current values -1 + 0 violate.
			ILOG.Concert.IConstraint range = this.master.AddGe(linearNumExpr, 1 - selected);
			this.master.AddCut(range);
		}
		public void AddDualCuts()
		{
			ILOG.Concert.ILinearNumExpr linearNumExpr = this.master.LinearNumExpr();
			for (int i = this.l; i < this.l + this.rs.ListOfRectangles().Count; i++)
			{
				// A bound dual counts when its magnitude exceeds 1e-6; only rectangles unselected
				// in vy join the row.
				if (this.vu[i] > 1E-06 || this.vu[i] < -1E-06)
				{
					if (this.vy[i - this.l] <= 0.1)
					{
						linearNumExpr.AddTerm(1.0, this.y[i - this.l]);
					}
				}
			}
			// The row demands that at least one of those unselected rectangles be picked.
			ILOG.Concert.IConstraint range = this.master.AddGe(linearNumExpr, 1.0);
			this.master.AddCut(range);
		}
		/// <summary>
		/// Cuts off exactly the current full selection vector. The row sum can reach
		/// Count-unselected only when every y matches vy, and the bound is Count-1-unselected.
		/// </summary>
		public void AddTempCuts()
		{
			int unselected = 0;
			ILOG.Concert.ILinearNumExpr linearNumExpr = this.master.LinearNumExpr();
			for (int i = this.l; i < this.l + this.rs.ListOfRectangles().Count; i++)
			{
				if (this.vy[i - this.l] >= 0.9)
				{
					linearNumExpr.AddTerm(1.0, this.y[i - this.l]);
				}
				else
				{
					unselected++;
					linearNumExpr.AddTerm(-1.0, this.y[i - this.l]);
				}
			}
			// For example, with 4 rectangles of which 2 are unselected, the bound is 4-1-2 = 1,
			// and the current vector gives 2-0 = 2.
			this.temp.Add(this.master.AddLe(linearNumExpr, this.rs.ListOfRectangles().Count - 1 - unselected));
			this.master.AddCut(this.temp[this.tempc]);
			this.tempc++;
		}
	}
}
