namespace SolverFoundation.Plugin.Cplex {
	public class CplexStatistics {

		int itcnt;

		double obj;

		int nrows;

		int ncols;

		public CplexStatistics(CplexSolver cplex) {
			this.itcnt = cplex.IterationCount;
			// Primal is the value of goal 0, or NaN when no goal was solved.
			this.obj = cplex.Primal;
			this.nrows = cplex.RowCount;
			this.ncols = cplex.VariableCount;
		}

		public int IterationCount {
			get {
				return itcnt;
			}
		}

		public double Primal {
			get {
				return obj;
			}
		}

		public int RowCount {
			get {
				return nrows;
			}
		}

		public int VarCount {
			get {
				return this.ncols;
			}
		}
	}
}
