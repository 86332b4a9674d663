namespace SolverFoundation.Plugin.Cplex {
	using System.Collections.Generic;
	using Microsoft.SolverFoundation.Services;

	public class CplexInfeasibilityReport : ILinearSolverInfeasibilityReport {

		private IEnumerable<int> iis;


		/// <summary>
		/// 	Create a CplexInfeasibilityReport from this solver.
		/// </summary>
		public CplexInfeasibilityReport(CplexSolver cplex) {
			// The set is kept as returned by the solver and is not copied or enumerated here.
			this.iis = cplex.IrreducibleInfeasibleSet;
		}


		/// <summary>
		/// 	 Returns the constraints which are part of the irreducible
		/// infeasible set.
		/// The constraints which are not part of the IIS can be deleted
		/// without changing the feasibility of the problem.
		/// The constraints which are part of the IIS make together with
		/// the variable bounds the problem infeasible; if one constraint
		/// of the IIS is deleted, the problem becomes feasible.
		/// </summary>
		/// <value>The irreducible infeasible set.</value>
		public IEnumerable<int> IrreducibleInfeasibleSet {
			get {
				return this.iis;
			}
		}
	}
}
