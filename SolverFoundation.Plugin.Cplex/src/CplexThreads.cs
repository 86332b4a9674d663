/*
 * Holds the lookup table of engine integers for the parallel-mode setting.
 */
using ILOG.CPLEX;

namespace SolverFoundation.Plugin.Cplex
{
	internal static class _ParallelMode {
		/// <summary>
		/// Three values starting at -1, unlike the zero-based _Write.map table.
		/// </summary>
		public static int [] map = new int [] { -1,0,1 };
		}

}
