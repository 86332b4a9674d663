namespace SolverFoundation.Plugin.Cplex {
	/// <summary>
	/// This group holds no parameters, so its copy, init and apply do nothing.
	/// </summary>
	public class CplexPerturbationLimit {
		/// <summary>
		/// 	Create a new CplexPerturbationLimit Service with default setting
		/// </summary>
		public CplexPerturbationLimit() { 
		}

		/// <summary>
		/// 	Clone a CplexPerturbationLimit Service.
		/// </summary>
		///
		/// <param name = "cp">
		/// the directive to duplicate.
		/// </param>
		public CplexPerturbationLimit(CplexPerturbationLimit cp) { 
		}


		internal void init(nint env) {
		}

		internal void apply(nint env) {
		}
	}
}
