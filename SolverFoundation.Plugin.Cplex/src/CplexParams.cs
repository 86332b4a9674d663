namespace SolverFoundation.Plugin.Cplex {
	using Microsoft.SolverFoundation.Services;

	/// <summary>
	/// <para>
	///  Lets the user control the behavior of the CPLEX solvers for linear
	///  programming and mixed-integer problems.</para>
	/// </summary>
	public class CplexParams : CplexDirective, ISolverParameters {



		/// <summary>
		/// A native int shared with CPLEX as the termination flag. A value of 1 asks the running
		/// solve to stop. It is freed in the finalizer.
		/// </summary>
		internal nint _terminate = ILOG.CPLEX.CplexStubs.NewNativeInt();
		/// <summary>
		/// 	If changed, the new value will take effect at the next invocation of
		/// 	the MathProgSolver.
		/// </summary>
		public CplexParams() {
			queryAbortFunction = null;
			this.Abort = false;
		}

		~CplexParams() {
			ILOG.CPLEX.CplexStubs.deleteNativeInt(_terminate);
		}

		/// <summary>
		/// 	Clone constructor.
		/// </summary>
		public CplexParams(CplexParams cpy)
			: base(cpy) {
			queryAbortFunction = cpy.queryAbortFunction;
            GetInfeasibilityReport = cpy.GetInfeasibilityReport;
            GetSensitivityReport = cpy.GetSensitivityReport;
			this.Abort = cpy.Abort;
		}

		/// <summary>
		/// 	Clone a directive.
		/// </summary>
		public CplexParams(CplexDirective dir)
			: base(dir) {
			queryAbortFunction = null;
		}

		/// <summary>
		/// 	Clone a generic directive.
		/// </summary>
		public CplexParams(Microsoft.SolverFoundation.Services.Directive dir)
			:base(dir as CplexDirective) {
			queryAbortFunction = null; 
		}

		/// <summary>
		/// 	Constructor
		/// </summary>
		/// 
		/// <param name="queryAbort">
		/// 	: delegate.
		/// </param>
		public CplexParams(System.Func<bool> queryAbort) {
			queryAbortFunction = queryAbort;
		}

		#region IParameters Members

		/// <summary>
		///  Gets or sets the method used by the solver to check for solving termination in
		///  its regular polling.
		///  Return true to cause the solver to exit with the best
		///  solutions found.
		/// </summary>
		public override System.Func<bool> QueryAbort {
			get {
				return base.QueryAbort;
			}
			set {
				 base.QueryAbort = value ;
			}
		}

		/// <summary>
		/// 	Gets or sets if the solver should perform an infeasibility analysis
		///     should the model be determined to be infeasible.
		/// </summary>
		public bool GetInfeasibilityReport { 
			get {
				return this.GetInfeasibility;
			}
			set {
                this.GetInfeasibility = value;
			}
		}

		/// <summary>
		/// 	Gets or sets if the solver should analyze the objective function and variable bound sensitivity ranges.
		/// </summary>
		public bool GetSensitivityReport { 
			get {
				return this.GetSensitivity;
			}
			set {
                this.GetSensitivity = value;
			}
		}

		/// <summary>
		/// 	Gets or sets the cost tolerance in double.
		/// </summary>
		public double CostTolerance {
			get {
				return this.Simplex.Tolerances.Optimality;
			}
			set {
				Simplex.Tolerances.Optimality = value;
			}
		}

		/// <summary>
		/// 	Gets or sets the bounds tolerance in double
		/// </summary>
		public double VariableFeasibilityTolerance {
			get {
				return this.Simplex.Tolerances.Feasibility;
			}
			set {
				Simplex.Tolerances.Feasibility = value;
			}
		}

		/// <summary>
		/// 	Gets or sets the maximum number of iteration performed during the simplex
		/// </summary>
		public int MaxPivotCount {
			get {
				return this.Simplex.Limits.Iterations;
			}
			set {
				// Unlike IterationLimit, this leaves the barrier iteration limit unchanged.
				Simplex.Limits.Iterations = value;
			}
		}

		/// <summary>
		/// 	Gets or sets the gap between the best integer objective and the best bound in double.
		/// </summary>
		public double MixedIntegerGapTolerance {
			get {
				return MIP.Tolerances.AbsMIPGap;
			}
			set {
				MIP.Tolerances.AbsMIPGap = value;
			}
		}

		/// <summary>
		/// 	Gets or sets computational precision.
		/// </summary>
		public bool UseDouble {
			get {
				return true;
			}
			set {
				// Only double precision is supported, so asking for anything else throws.
				if (!value)
					throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// 	Gets or sets computational precision.
		/// </summary>
		public bool UseExact {
			get {
				return false;
			}
			set {
				if (value)
					throw new System.NotImplementedException();
			}
		}
		#endregion


		public bool Abort {
			get {
				return ILOG.CPLEX.CplexStubs.getNativeInt(_terminate) == 1;
			}
			set {
				// Assigning false never clears the flag. Once set to 1, the flag stays 1 for this
				// instance.
				if (value)
					ILOG.CPLEX.CplexStubs.setNativeInt(_terminate, 1);
			}
		}

	}
}
