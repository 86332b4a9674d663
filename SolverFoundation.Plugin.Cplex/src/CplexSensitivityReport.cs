/*
 * Answers sensitivity queries from one CplexSensitivity per solved goal, or from the solver's
 * single one when no goal was solved. Duals and variable ranges always come from the first entry.
 */
namespace SolverFoundation.Plugin.Cplex {
	using Msf = Microsoft.SolverFoundation.Common;
	using Microsoft.SolverFoundation.Services;

	class CplexSensitivityReport : ILinearSolverSensitivityReport {

		CplexSensitivity[] sens;

		internal CplexSensitivityReport(CplexSolver cplex) {
			if (cplex.SolvedGoalCount > 0) {
				sens = new CplexSensitivity[cplex.SolvedGoalCount];
				for (int i = 0; i < cplex.SolvedGoalCount; i++) {
					sens[i] = cplex._solvedGoals[i].sensitivity;
				}
			} else {
				sens = new CplexSensitivity[1];
				sens[0] = cplex.sensitivity;
			}
		}

		public Msf.Rational GetDualValue(int rid) {
			return sens[0].duals[rid];
		}

		/// <summary>
		/// pri indexes sens directly, so it must be below the solved-goal count, or be 0 when none
		/// were solved.
		/// </summary>
		public LinearSolverSensitivityRange GetObjectiveCoefficientRange(int vid, int pri) {
			return sens[pri].objRange[vid];
		}

		public LinearSolverSensitivityRange GetObjectiveCoefficientRange(int vid) {
			return GetObjectiveCoefficientRange(vid, 0);
		}

		public LinearSolverSensitivityRange GetVariableRange(int vid) {
			return sens[0].varRange[vid];
		}
	}
}
