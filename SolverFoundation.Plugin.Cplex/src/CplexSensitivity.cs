/*
 * Reads sensitivity data for the loaded CPLEX problem into arrays of duals, variable ranges and
 * objective-coefficient ranges. Every entry starts as Indeterminate and is overwritten only when
 * the matching CPLEX query returns status 0, so a failed analysis leaves Indeterminate values
 * instead of throwing.
 */
namespace SolverFoundation.Plugin.Cplex {
	using Msf = Microsoft.SolverFoundation.Common;
	using Microsoft.SolverFoundation.Services;
	using ILOG.CPLEX;

	class CplexSensitivity {

		internal Msf.Rational[] duals;

		internal LinearSolverSensitivityRange[] varRange;

		internal LinearSolverSensitivityRange[] objRange;

		public CplexSensitivity(CplexSolver cplex) {
			int nrow = ILOG.CPLEX.CplexStubs.CPXgetnumrows(cplex._env, cplex._lp);
			int ncol = ILOG.CPLEX.CplexStubs.CPXgetnumcols(cplex._env, cplex._lp);
			double[] objL = new double[ncol];
			double[] objU = new double[ncol];
			double[] dual = new double[nrow];
			double[] varL = new double[ncol];
			double[] rhsL = new double[nrow];
			double[] rhsU = new double[nrow];

			this.duals = new Msf.Rational[ncol];
			this.varRange = new LinearSolverSensitivityRange[ncol];
			this.objRange = new LinearSolverSensitivityRange[ncol];
			// These two reads go through cplex.call, while the three analysis queries below are
			// checked against 0 here.
			cplex.call(ILOG.CPLEX.CplexStubs.CPXgetlb(cplex._env, cplex._lp, varL, 0, ncol - 1));
			cplex.call(ILOG.CPLEX.CplexStubs.CPXgetobj(cplex._env, cplex._lp, objL, 0, ncol - 1));
			// Current must be copied out of objL before CPXobjsa runs, because that call reuses
			// objL for the lower bounds.
			for (int j = 0; j < ncol; j++) {
				varRange[j].Current = varL[j];
				varRange[j].Lower = Msf.Rational.Indeterminate;
				varRange[j].Upper = Msf.Rational.Indeterminate;
				duals[j] = Msf.Rational.Indeterminate;
				objRange[j].Current = objL[j];
				objRange[j].Lower = Msf.Rational.Indeterminate;
				objRange[j].Upper = Msf.Rational.Indeterminate;
			}
			if (ILOG.CPLEX.CplexStubs.CPXgetpi(cplex._env, cplex._lp, dual, 0, nrow - 1) == 0)
				foreach (int i in cplex.RowIndices)
					duals[i] = dual[cplex.getItem(i).cid[0]];
			if (ILOG.CPLEX.CplexStubs.CPXobjsa(cplex._env, cplex._lp, 0, ncol - 1, objL, objU) == 0)
				foreach (int j in cplex.VariableIndices) {
					objRange[j].Lower = objL[j];
					objRange[j].Upper = objU[j];
				}
			if (ILOG.CPLEX.CplexStubs.CPXrhssa(cplex._env, cplex._lp, 0, nrow - 1, rhsL, rhsU) == 0) {
				// k walks the CPLEX ranges in RowIndices order, and each range is shifted by
				// Current: Current 2 with rhsL -1 and rhsU 3 gives Lower 1 and Upper 5.
				int k = 0;
				foreach (int i in cplex.RowIndices) {
					varRange[i].Lower = rhsL[k] + varRange[i].Current;
					varRange[i].Upper = rhsU[k] + varRange[i].Current;
					k++;
				}
			}
		}
	}
}
