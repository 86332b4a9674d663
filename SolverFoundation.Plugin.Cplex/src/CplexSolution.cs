/*
 * Holds a CplexSolver's outcome, read once in the constructor: status, result, quality, goal
 * count, MIP best bound, basis flags, values and value states. Getters only read these fields and
 * never call back into the solver. solvedGoals refers to the solver's own array.
 */
namespace SolverFoundation.Plugin.Cplex {
	using Msf = Microsoft.SolverFoundation.Common;
	using Microsoft.SolverFoundation.Services;

	public class CplexSolution : ILinearSolution {

		int goalCnt;

		int status;

		LinearResult result;

		LinearSolutionQuality quality;

		CplexSolver.Item[] solvedGoals;

		Msf.Rational[] value;


		bool[] basic;


		LinearValueState[] valueState;

		Msf.Rational bestBound = Msf.Rational.Indeterminate;

		public CplexSolution(CplexSolver cplex) {
			status = cplex.Status;
			result = cplex.Result;
			quality = cplex.SolutionQuality;
			goalCnt = cplex.SolvedGoalCount;
			bestBound = cplex.MipBestBound;
			solvedGoals = cplex._solvedGoals;
			basic = cplex.GetBasics();
			value = cplex.GetValues();
			valueState = cplex.GetValueStates();
		}

		public bool GetBasic(int vid) {
            return basic[vid];
		}


		/// <summary>
		/// Maps a goal index to its variable id through the first vid of the goal item, then
		/// returns the stored value of that variable.
		/// </summary>
		public Msf.Rational GetSolutionValue(int goalIndex) {
			return GetValue(solvedGoals[goalIndex].vid[0]);
		}

		public void GetSolvedGoal(int igoal, out object key, out int vid, out bool fMinimize, out bool fOptimal) {
			CplexSolver.Item item = solvedGoals[igoal];
			key = item.key;
			vid = item.vid[0];
			fMinimize = item.Minimize;
			fOptimal = item.isOptimal;
		}

		public Msf.Rational GetValue(int vid) {
            return value[vid];
		}

		public LinearValueState GetValueState(int vid) {
			return valueState[vid];
		}

		/// <summary>
		/// LpResult, MipResult and Result all return the same stored result.
		/// </summary>
		public LinearResult LpResult {
			get {
				return result;
			}
		}

		public Msf.Rational MipBestBound {
			get {
				return bestBound;
			}
		}

		public LinearResult MipResult {
			get {
				return result;
			}
		}


		public LinearResult Result {
			get {
				return result;
			}
		}

		public LinearSolutionQuality SolutionQuality {
			get {
				return quality;
			}
		}

		public int SolvedGoalCount {
			get {
				return this.goalCnt;
			}
		}



		public int Status {
			get {
				return status;
			}
		}
	}
}
