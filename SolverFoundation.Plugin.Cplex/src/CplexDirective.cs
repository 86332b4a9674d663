namespace SolverFoundation.Plugin.Cplex {
	using System;

	/// <summary>
	/// Groups every CPLEX parameter the plugin exposes. Each scalar setting is a OneParam keyed by
	/// a CPLEX parameter number, and each nested group owns its own init and apply.
	/// </summary>
	public class CplexDirective : Microsoft.SolverFoundation.Services.Directive {

		internal OutputFunction outputFunction;

		internal System.Func<bool> queryAbortFunction;

		/// <summary>
		/// Holds CPLEX's value for this parameter after init. Only values assigned through the
		/// property are written back by apply.
		/// </summary>
		OneParam _Advance = new OneParam(1001);
		/// <summary>
		/// 	Primal or Dual Simplex Algorithm, Advanced Basis. Advanced Basis controls whether
		/// MIP starts (the MIP Algorithm selected), and LP/QP optimizations
		/// should generate internal advanced starting information or accept it from
		/// the user. MIP Advanced Basis values represent: - ON: Accept advanced basis from user. Use internal start heuristics for MIP. - OFF: Generate our own start. Ignore advanced basis set by user. Solve purely with pure MIP start. - NO_NODE_SOLN: Accept advanced basis from user. Ignore mipstarts.
		/// </summary>
		public int Advance { 
			get {
				return (int) this._Advance.get();
			}
			set {
				this._Advance.set(value);
			}
		}

		/// <summary>
		/// 	Grouping parameters for the barrier optimizer.
		/// </summary>
		public CplexBarrier Barrier = new CplexBarrier();

		OneParam _ClockType = new OneParam(1006);
		/// <summary>
		/// 	Clock types for timing optimization. Clock parameter has two possible values
		///   1 or CPUTime, 2 or WallClock.
		/// </summary>
		public int ClockType { 
			get {
				return (int) this._ClockType.get();
			}
			set {
				this._ClockType.set(value);
			}
		}

		/// <summary>
		/// 	Grouping parameters to find the small infeasible subsystem.
		/// </summary>
		public CplexConflict Conflict = new CplexConflict();

		/// <summary>
		/// 	Overall goals of optimization. Emphasis specifies the overall goal of optimization
		///     such as feasibility versus optimality + memory conservations, etc.
		/// </summary>
		public CplexEmphasis Emphasis = new CplexEmphasis();

		/// <summary>
		/// 	Integer optimization. These parameters give access to a variety of
		///     limits, tolerances, and strategies for MIP optimization.
		/// </summary>
		public CplexMIP MIP = new CplexMIP();


		/// <summary>
		/// 	Grouping parameters for network optimization.
		/// </summary>
		public CplexNetwork Network = new CplexNetwork();

		OneParam _Parallel = new OneParam(1109);
		/// <summary>
		/// 	Parallel Computing parallel 0 (auto) 1 (oportunistic), -1 (deterministic). CPLEX
		/// provides the method CPXsetpar which enables you to set parameters for use within
		/// the CPLEX environment. Parallel set to 1 (oportunistic), the solution
		/// process takes less clock time, but the exact number of iterations and the
		/// identies of optimal solutions may vary from one run to another. The problem
		/// may be solved in parallel when using the barrier optimizer or MIP optimizer.
		/// This parameter takes 3 possible values: (-1 (1 below) := machine chooses deterministic); ( 1 := deterministic; default for barrier and LP optimizers); ( 0 := opportunistic; default for MIP optimizer);
		/// </summary>
		public ParallelMode Parallel { 
			get {
				// The stored CPLEX integer is mapped back to an enum ordinal. A value that is not
				// in the map yields -1, which is then cast to ParallelMode.
				return (ParallelMode) OneParam.int2enum(_ParallelMode.map, (int) this._Parallel.get());
			}
			set {
				// The enum ordinal indexes the map directly, so an ordinal outside the map's
				// length throws IndexOutOfRangeException.
				this._Parallel.set(
				                   OneParam.enum2int(_ParallelMode.map, (int) value));
			}
		}

		/// <summary>
		/// 	Grouping parameters for preprocessing.
		/// </summary>
		public CplexPresolve Preprocessing = new CplexPresolve();


		/// <summary>
		/// 	Setting parameters for file reading.
		/// </summary>
		public CplexRead Read = new CplexRead();

		/// <summary>
		/// 	LP sifting (advanced start). These parameters control the algorithm for large
		///     and sparse problems.
		/// </summary>
		public CplexSifting Sifting = new CplexSifting();

		/// <summary>
		/// 	Primal versus Dual Algorithm selection. Simplex suggests use of the primal
		///     Simplex optimizer for LP problems.
		/// </summary>
		public CplexSimplex Simplex = new CplexSimplex();

		OneParam _Threads = new OneParam(1067);
		/// <summary>
		/// 	Maximum Number of Threads threads. You can specify the maximum number
		/// of parallel threads invoked by CPLEX when running MIP optimization of
		/// CPLEX's barrier optimizer. A value of 0 indicates that CPLEX should choose
		/// the number of threads. A value of 1 indicates that CPLEX should use
		/// shared memory parallelism, adding threads to the parallel environment
		/// only upon user request as CPXsetnumcores. A value of 2 or more indicates
		/// the number of threads that will be created and available in the parallel
		/// environment. Do not reset the number of threads in a parallel environment.
		/// Once set, that parallel environment with that number of threads must be
		/// used by CPLEX. A maximum of 1024 threads is supported.
		/// </summary>
		public int Threads { 
			get {
				return (int) this._Threads.get();
			}
			set {
				this._Threads.set(value);
			}
		}


		OneParam _WorkDir = new OneParam(1064);
		/// <summary>
		/// 	Temporary directory for working files. This parameter can be used
		/// to specify a new working directory used by CPLEX to hold temporary files,
		/// such as node files created during MIP optimization or barrier files for
		/// barrier optimization. A primary and a secondary working directory can be
		/// specified. Using the secondary working directory is recommended.  When
		/// creating new files, CPLEX first attempts to place them in the secondary
		/// directory. If that fails, then it attempts to place the files in the primary
		/// directory. Certain operations, such as sorting and building a basis, occur
		/// in place to prevent memory allocation failures. Other operations make a
		/// copy of data on disk.
		/// </summary>
		public string WorkDir {
			get {
				return (string) this._WorkDir.get();
			}
			set {
				this._WorkDir.set(value);
			}
		}

		OneParam _WorkMem = new OneParam(1065);
		/// <summary>
		/// 	Upper Limit on Working Memory memory. You can specify the maximum
		/// number of megabytes of working memory that CPLEX will use before writing
		/// files. (The nodefileind parameter determines whether the written files are
		/// node files that are stored on disk or are compressed in memory.) Setting
		/// this limit to lower values conserves memory but may result in lower performance.
		/// The maximum value that can be set is equal to the maximum value that can be
		/// represented by a double-precision floating-point number; on 32-bit machines the limit
		/// is restricted to what is addressable.
		/// </summary>
		public double WorkMem {
			get {
				return (double) this._WorkMem.get();
			}
			set {
				this._WorkMem.set(value);
			}
		}

		/// <summary>
		/// 	Construct a Cplex directive with default setting.
		/// </summary>
		public CplexDirective() {
			setDefaults();
		}

		/// <summary>
		/// Opens a short-lived CPLEX environment only to read every parameter's default, then
		/// closes it. Failing to open it throws CplexException with CPLEX's error text.
		/// </summary>
		void setDefaults() {
			int status = 0;
			nint env;
			env = ILOG.CPLEX.CplexStubs.CPXopenCPLEX(ref status);
			if (0 != status) {
				String msg = ILOG.CPLEX.CplexStubs.CPXgeterrorstring(env, status);
				throw new CplexException(status, msg);
			}
			this.init(env);
			// CPXcloseCPLEX takes the environment in a one-element array.
			nint[] a;
			nint[] b = new nint[1];
			b[0] = env;
			a = b;
			ILOG.CPLEX.CplexStubs.CPXcloseCPLEX(a);
		}

		/// <summary>
		/// 	Get or set if the solver will be asked during the solving process if we
		/// need to interrupt the solving process. Return true the process will be
		/// interrupted.
		/// </summary>
		public virtual System.Func<bool> QueryAbort {
			get {
				return queryAbortFunction;
			}
			set {
				queryAbortFunction = value;
			}
		}

		/// <summary>
		/// 	Get or set the callback that can be used to display information during
		/// the solving process.
		/// </summary>
		public OutputFunction OutputFunction {
			get {
				return outputFunction;
			}
			set {
				outputFunction = value;
			}
		}

		/// <summary>
		/// 	Algorithm is used for lp solver. If primal simplex is used, it returns
		/// Primal, otherwise it returns Dual. Setting this property
		/// to Auto, Dual, or Primal indicates the kind of simplex the LP solver must use.
		/// </summary>
		public Microsoft.SolverFoundation.Services.SimplexAlgorithm Algorithm { 
			get {
				// Algorithm and KindOfSolver both read and write MIP.Strategy.StartAlgorithm. Any
				// start algorithm other than Primal, including Barrier, reports as Dual.
				if (MIP.Strategy.StartAlgorithm == AlgorithmKind.Primal)
					return Microsoft.SolverFoundation.Services.SimplexAlgorithm.Primal;
				else
					return Microsoft.SolverFoundation.Services.SimplexAlgorithm.Dual;
			}
			set {
				// Once the barrier solver is selected, assigning a simplex algorithm is ignored,
				// so the barrier choice is not overwritten.
				if (this.KindOfSolver != Microsoft.SolverFoundation.Solvers.SolverKind.Barrier) {
					if (value == Microsoft.SolverFoundation.Services.SimplexAlgorithm.Primal)
						MIP.Strategy.StartAlgorithm = AlgorithmKind.Primal;
					else
						MIP.Strategy.StartAlgorithm = AlgorithmKind.Dual;
				}
			}
		}

		/// <summary>
		/// 	KindOfSolver is the kind of LP solver: simplex or barrier. Get or set the kind
		/// of lp solver.
		/// </summary>
		public Microsoft.SolverFoundation.Solvers.SolverKind KindOfSolver { 
			get {
				if (MIP.Strategy.StartAlgorithm == AlgorithmKind.Barrier)
					return Microsoft.SolverFoundation.Solvers.SolverKind.Barrier;
				else
					return Microsoft.SolverFoundation.Solvers.SolverKind.Simplex;
			}
			set {
				if (value == Microsoft.SolverFoundation.Solvers.SolverKind.Barrier)
					MIP.Strategy.StartAlgorithm = AlgorithmKind.Barrier;
				else if (this.Algorithm == Microsoft.SolverFoundation.Services.SimplexAlgorithm.Primal)
					MIP.Strategy.StartAlgorithm = AlgorithmKind.Primal;
				else
					MIP.Strategy.StartAlgorithm = AlgorithmKind.Dual;
			}
		}

		/// <summary>
		/// 	Gets or sets the pricing tolerance in double.
		/// </summary>
		public double PricingTolerance {
			get {
				return this.Simplex.Tolerances.Optimality;
			}
			set {
				Simplex.Tolerances.Optimality = value;
			}
		}

		/// <summary>
		/// 	Gets or sets the variable bounds tolerance in double
		/// </summary>
		public double VariableTolerance {
			get {
				return this.Simplex.Tolerances.Feasibility;
			}
			set {
				Simplex.Tolerances.Feasibility = value;
			}
		}

		/// <summary>
		/// 	Gets or sets the maximum number of iteration performed during the simplex
		/// solving phase.
		/// </summary>
		public int IterationLimit {
			get {
				return this.Simplex.Limits.Iterations;
			}
			set {
				// One assignment sets both the barrier and the simplex limits, but the getter
				// reads only the simplex limit.
				Barrier.Limits.Iteration = value;
				Simplex.Limits.Iterations = value;
			}
		}

		internal bool _infeasibility = false;
		/// <summary>
		///  Gets or sets if the solver has to build the infeasibility report.
		/// </summary>
		public bool GetInfeasibility {
			get {
				return this._infeasibility;
			}
			set {
				this._infeasibility = value;
			}
		}

		internal bool _sensitivity = false;
		/// <summary>
		/// 	Gets or sets if the solver has to build the sensitivity report.
		/// </summary>
		public bool GetSensitivity {
			get {
				return this._sensitivity;
			}
			set {
				this._sensitivity = value;
			}
		}

		/// <summary>
		/// 	Gets or sets GAP precision, if barrier solver is selected.
		/// </summary>
		public double GapTolerance {
			get{return Barrier.ConvergeTol;}
			set{Barrier.ConvergeTol = value;}
		}

		/// <summary>
		/// When the source is null, this builds a fresh default directive. Otherwise it is a copy
		/// in which nested groups are copied through their own copy constructors and each OneParam
		/// is copied, so a later set on either leaves the other unchanged.
		/// </summary>
		internal CplexDirective(CplexDirective cp) {
			if (cp == null) {
				setDefaults();
				return; // here it uses the default cplex configuration
			}
			this.queryAbortFunction = cp.queryAbortFunction;
			this.outputFunction = cp.outputFunction;
			this._sensitivity = cp._sensitivity;
			this._infeasibility = cp._infeasibility;
			this._Advance = new OneParam(cp._Advance);
			this.Barrier = new CplexBarrier(cp.Barrier);
			this._ClockType = new OneParam(cp._ClockType);
			this.Conflict = new CplexConflict(cp.Conflict);
			this.Emphasis = new CplexEmphasis(cp.Emphasis);
			this.MIP = new CplexMIP(cp.MIP);
			this.Network = new CplexNetwork(cp.Network);
			this._Parallel = new OneParam(cp._Parallel);
			this.Preprocessing = new CplexPresolve(cp.Preprocessing);
			this.Read = new CplexRead(cp.Read);
			this.Sifting = new CplexSifting(cp.Sifting);
			this.Simplex = new CplexSimplex(cp.Simplex);
			this._Threads = new OneParam(cp._Threads);
			this._WorkDir = new OneParam(cp._WorkDir);
			this._WorkMem = new OneParam(cp._WorkMem);
		}


		/// <summary>
		/// Loads the current CPLEX value and type into every parameter and group. It must run
		/// before apply, because apply relies on the type found here.
		/// </summary>
		internal void init(nint env) {
			this._Advance.init(env);
			this.Barrier.init(env);
			this._ClockType.init(env);
			this.Conflict.init(env);
			this.Emphasis.init(env);
			this.MIP.init(env);
			this.Network.init(env);
			this._Parallel.init(env);
			this.Preprocessing.init(env);
			this.Read.init(env);
			this.Sifting.init(env);
			this.Simplex.init(env);
			this._Threads.init(env);
			this._WorkDir.init(env);
			this._WorkMem.init(env);
		}

		/// <summary>
		/// Pushes only the values changed since init into the given environment, each group in
		/// turn.
		/// </summary>
		internal void apply(nint env) {
			this._Advance.apply(env);
			this.Barrier.apply(env);
			this._ClockType.apply(env);
			this.Conflict.apply(env);
			this.Emphasis.apply(env);
			this.MIP.apply(env);
			this.Network.apply(env);
			this._Parallel.apply(env);
			this.Preprocessing.apply(env);
			this.Read.apply(env);
			this.Sifting.apply(env);
			this.Simplex.apply(env);
			this._Threads.apply(env);
			this._WorkDir.apply(env);
			this._WorkMem.apply(env);
		}


		#region ToString
		/// <summary>
		/// Returns a string describing the directive settings.
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
			// Property entries up to Advance have no separator between them, so they run together
			// in the output.
			string s = "CplexDirective(";
			s += "QueryAbort";
			s += " = ";
			s += this.QueryAbort;
			s += "OutputFunction";
			s += " = ";
			s += this.OutputFunction;
			s += "Algorithm";
			s += " = ";
			s += this.Algorithm;
			s += "KindOfSolver";
			s += " = ";
			s += this.KindOfSolver;
			s += "PricingTolerance";
			s += " = ";
			s += this.PricingTolerance;
			s += "VariableTolerance";
			s += " = ";
			s += this.VariableTolerance;
			s += "IterationLimit";
			s += " = ";
			s += this.IterationLimit;
			s += "GetInfeasibility";
			s += " = ";
			s += this.GetInfeasibility;
			s += "GetSensitivity";
			s += " = ";
			s += this.GetSensitivity;
			s += "GapTolerance ";
			s += " = ";
			s += this.GapTolerance;
			s += "Advance";
			s += " = ";
			s += this.Advance;
			s += ", ";
			s += "Barrier";
			s += " = ";
			s += this.Barrier;
			s += ", ";
			s += "ClockType";
			s += " = ";
			s += this.ClockType;
			s += ", ";
			s += "Conflict";
			s += " = ";
			s += this.Conflict;
			s += ", ";
			s += "Emphasis";
			s += " = ";
			s += this.Emphasis;
			s += ", ";
			s += "MIP";
			s += " = ";
			s += this.MIP;
			s += ", ";
			s += "Network";
			s += " = ";
			s += this.Network;
			s += ", ";
			s += "Parallel";
			s += " = ";
			s += this.Parallel;
			s += ", ";
			s += "Preprocessing";
			s += " = ";
			s += this.Preprocessing;
			s += ", ";
			s += "Read";
			s += " = ";
			s += this.Read;
			s += ", ";
			s += "Sifting";
			s += " = ";
			s += this.Sifting;
			s += ", ";
			s += "Simplex";
			s += " = ";
			s += this.Simplex;
			s += ", ";
			s += "Threads";
			s += " = ";
			s += this.Threads;
			s += ", ";
			s += "WorkDir";
			s += " = ";
			s += this.WorkDir;
			s += ", ";
			s += "WorkMem";
			s += " = ";
			s += this.WorkMem;
			s += ")";
			return s;
		}

		#endregion
	}
}
