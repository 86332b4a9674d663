using ILOG.CPLEX;

namespace SolverFoundation.Plugin.Cplex
{
	/// <summary>
	/// Maps ParallelMode members to engine integers -1, 0 and 1, in enum order; the table must
	/// change with the enum.
	/// </summary>
	internal static class _ParallelMode {
		public static int [] map = new int [] { -1,0,1 };
		}

	/// <summary>
	/// Options that control the way Solver Foundation's CPLEX plug-in can run concurrently.
	/// </summary>
	public enum ParallelMode : int {
		/// <summary>
		/// Opportunistic deterministic parallel optimization using as many threads as possible.
		/// </summary>
		Opportunistic            = -1,
		
		/// <summary>
		/// A setting of 0 (zero) for a Directive tells CPLEX to decide the most appropriate setting for the user.
		/// </summary>
		Auto                     = 0,
		
		/// <summary>
		/// A setting of 1 (one) for a Directive forces CPLEX to operate in deterministic parallel mode.
		/// </summary>
		Deterministic            = 1,
		}
}
