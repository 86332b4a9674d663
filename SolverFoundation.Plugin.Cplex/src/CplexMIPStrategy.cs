using System;
using ILOG.CPLEX;

namespace SolverFoundation.Plugin.Cplex
{

    public enum PrimalDual : int
    {
        /// <summary>
        /// CPLEX to choose when sub MIP is solved using primal simplex
        /// </summary>
        Automatic = 0,

        /// <summary>
        /// Primal Simplex
        /// </summary>
        Primal = 2,

        /// <summary>
        /// Dual Simplex
        /// </summary>
        Dual = 3,

        /// <summary>
        /// Non-linear programming
        /// </summary>
        NonLinear = 4,

        /// <summary>
        /// Barrier Method
        /// </summary>
        Barrier = 5,
    }




	/// <summary>
	/// Groups the branch-and-bound search settings; each field wraps one numeric engine parameter
	/// identifier, and the getters and setters below only read or write the locally held value, so
	/// nothing reaches an engine until apply is called.
	/// </summary>
	public class CplexMIPStrategy {
		private OneParam _Backtrack = new OneParam(2002);
		private OneParam _BBInterval = new OneParam(2039);
		private OneParam _Branch = new OneParam(2001);
		private OneParam _Dive = new OneParam(2060);
		private OneParam _File = new OneParam(2016);
		private OneParam _FPHeur = new OneParam(2098);
		private OneParam _HeuristicFreq = new OneParam(2031);
		private OneParam _KappaStats = new OneParam(2137);
		private OneParam _LBHeur = new OneParam(2063);
		private OneParam _MIQCPStrat = new OneParam(2110);
		private OneParam _NodeSelect = new OneParam(2018);
		private OneParam _Order = new OneParam(2020);
		private OneParam _PresolveNode = new OneParam(2037);
		private OneParam _Probe = new OneParam(2042);
		private OneParam _RINSHeur = new OneParam(2061);
		private OneParam _Search = new OneParam(2109);
		private OneParam _StartAlgorithm = new OneParam(2025);
		private OneParam _SubAlgorithm = new OneParam(2026);
		private OneParam _VariableSelect = new OneParam(2028);
        
		/// <summary>
		/// Leaves every parameter as constructed without reading engine defaults; callers that need
		/// real values must call init or use the copy constructor with null.
		/// </summary>
		internal CplexMIPStrategy() { }
			
		/// <summary>
		/// A null source loads defaults from a fresh engine environment instead of copying, so
		/// passing null is the way to get a fully initialised object.
		/// </summary>
		internal CplexMIPStrategy (CplexMIPStrategy  cp) {
			if (cp == null) {
				setDefaults();
				return;
				}
			// Each OneParam is copied, so a set on the new object or on cp leaves the other as it was.
			_Backtrack    = new OneParam(cp._Backtrack)   ;
			_BBInterval   = new OneParam(cp._BBInterval)  ;
			_Branch       = new OneParam(cp._Branch)      ;
			_Dive         = new OneParam(cp._Dive)        ;
			_File         = new OneParam(cp._File)        ;
			_FPHeur       = new OneParam(cp._FPHeur)      ;
			_HeuristicFreq = new OneParam(cp._HeuristicFreq);
			_KappaStats   = new OneParam(cp._KappaStats)  ;
			_LBHeur       = new OneParam(cp._LBHeur)      ;
			_MIQCPStrat   = new OneParam(cp._MIQCPStrat)  ;
			_NodeSelect   = new OneParam(cp._NodeSelect)  ;
			_Order        = new OneParam(cp._Order)       ;
			_PresolveNode = new OneParam(cp._PresolveNode);
			_Probe        = new OneParam(cp._Probe)       ;
			_RINSHeur     = new OneParam(cp._RINSHeur)    ;
			_Search       = new OneParam(cp._Search)      ;
			_StartAlgorithm = new OneParam(cp._StartAlgorithm);
			_SubAlgorithm = new OneParam(cp._SubAlgorithm) ;
			_VariableSelect = new OneParam(cp._VariableSelect);
			}

		/// <summary>
		/// Opens a temporary engine environment just to read its default values and closes it
		/// again; an open failure throws CplexException with the engine's message and nothing is
		/// read.
		/// </summary>
		private void setDefaults () {
			int status = 0;
			IntPtr env = CplexStubs.CPXopenCPLEX(ref status);
			if (status != 0) {
			  String msg = CplexStubs.CPXgeterrorstring(env,status);
			  throw new CplexException(status,msg);
			  }
			// Reads all defaults before closing; if init throws, the close below is skipped and
			// the environment stays open.
			init(env);
			// The close call takes an array holding the environment handle rather than the handle
			// itself.
			IntPtr [] a = { env };
			CplexStubs.CPXcloseCPLEX (a);
			}

		/// <summary>
		/// Pulls the current value of every parameter from env; the same set of fields must appear
		/// here, in apply, in the copy constructor and in ToString, or one of them will silently
		/// drop a setting.
		/// </summary>
		internal void init (IntPtr env) {
			_Backtrack .init(env);
			_BBInterval .init(env);
			_Branch .init(env);
			_Dive .init(env);
			_File .init(env);
			_FPHeur .init(env);
			_HeuristicFreq .init(env);
			_KappaStats .init(env);
			_LBHeur .init(env);
			_MIQCPStrat .init(env);
			_NodeSelect .init(env);
			_Order .init(env);
			_PresolveNode .init(env);
			_Probe .init(env);
			_RINSHeur .init(env);
			_Search .init(env);
			_StartAlgorithm .init(env);
			_SubAlgorithm .init(env);
			_VariableSelect .init(env);
			}

		/// <summary>
		/// Pushes every held value into env in field order; callers must apply before solving for
		/// the settings to take effect.
		/// </summary>
		internal void apply (IntPtr env) {
			_Backtrack .apply(env);
			_BBInterval .apply(env);
			_Branch .apply(env);
			_Dive .apply(env);
			_File .apply(env);
			_FPHeur .apply(env);
			_HeuristicFreq .apply(env);
			_KappaStats .apply(env);
			_LBHeur .apply(env);
			_MIQCPStrat .apply(env);
			_NodeSelect .apply(env);
			_Order .apply(env);
			_PresolveNode .apply(env);
			_Probe .apply(env);
			_RINSHeur .apply(env);
			_Search .apply(env);
			_StartAlgorithm .apply(env);
			_SubAlgorithm .apply(env);
			_VariableSelect .apply(env);
			}
		
		/// <exclude />
		public override string ToString () {
			// Builds a name = value list of all properties for diagnostics, reading through the
			// properties so enum values print by name.
			String s = "CplexMIPStrategy(";
			s += "Backtrack";
			s += " = ";
			s += Backtrack;
			s += ", ";
			s += "BBInterval";
			s += " = ";
			s += BBInterval;
			s += ", ";
			s += "Branch";
			s += " = ";
			s += Branch;
			s += ", ";
			s += "Dive";
			s += " = ";
			s += Dive;
			s += ", ";
		
			s += "File";
			s += " = ";
			s += File;
			s += ", ";
			s += "FPHeur";
			s += " = ";
			s += FPHeur;
			s += ", ";
			s += "HeuristicFreq";
			s += " = ";
			s += HeuristicFreq;
			s += ", ";
			s += "KappaStats";
			s += " = ";
			s += KappaStats;
			s += ", ";
			s += "LBHeur";
			s += " = ";
			s += LBHeur;
			s += ", ";
			s += "MIQCPStrat";
			s += " = ";
			s += MIQCPStrat;
			s += ", ";
			s += "NodeSelect";
			s += " = ";
			s += NodeSelect;
			s += ", ";
			s += "Order";
			s += " = ";
			s += Order;
			s += ", ";
			s += "PresolveNode";
			s += " = ";
			s += PresolveNode;
			s += ", ";
			s += "Probe";
			s += " = ";
			s += Probe;
			s += ", ";
			s += "RINSHeur";
			s += " = ";
			s += RINSHeur;
			s += ", ";
			s += "Search";
			s += " = ";
			s += Search;
			s += ", ";
			s += "StartAlgorithm";
			s += " = ";
			s += StartAlgorithm;
			s += ", ";
			s += "SubAlgorithm";
			s += " = ";
			s += SubAlgorithm;
			s += ", ";
			s += "VariableSelect";
			s += " = ";
			s += VariableSelect;
			s += ")";
			return s;
			}
			
		//Key CPLEX parameter properties below this comment

		/// <summary>
		/// Fraction of the nodes (chosen in a node selection using best-bound) to be examined
		/// for possible backtrackings. If Backtrack=0, CPLEX skips the phase of examining nodes for backtracking.
		/// If Backtrack=1, I=n, that means all nodes (chosen in a node selection using best-bound) are examined
		/// for any opportunities. Every integer value suggests a frequency count (number of visited
		/// nodes between two visits for examination for backtracking) for the number of nodes examined.
		/// For instance, if Backtrack=0.05, CPLEX examines 1 out of every 20 nodes (chosen in a node
		/// selection using best-bound) for backtracking chances.
		/// </summary>
		public double Backtrack {
			// The raw value is cast to double; the engine treats this parameter as a real number,
			// not an integer.
			get {return (double) _Backtrack.get();}
			set {_Backtrack.set(value);}
			}

		/// <summary>
		/// Interval for dynamic subproblem selection. If BBInterval=0, the
		/// strategy with which CPLEX selects subproblems to work on switches
		/// continually between best bound and depth-first, before
		/// re-examining the best bound subproblem. For every integer value of
		/// BBInterval, CPLEX allows BBInterval depth-first explorations before
		/// re-examining the best bound subproblem.
		/// </summary>
		public int BBInterval {
			get {return (int) _BBInterval.get();}
			set {_BBInterval.set(value);}
			}
		
		/// <summary>
		/// Specifies CPLEX's Branching Algorithm. Setting this field determinies
		/// whether or not the branching algoirthm is the defualt algorithm or the
		/// upwards version of the algorithm.
		/// </summary>
		public BranchFirst Branch {
			// Enum properties translate between enum values and engine integers through a map
			// table, so the enum members' numeric values and the table order must stay in step.
			get {return (BranchFirst) OneParam.int2enum(_BranchFirst.map,(int) _Branch.get());}
			set {_Branch.set(OneParam.enum2int(_BranchFirst.map,(int) value));}
			}
		
		/// <summary>
		/// Controls the MIP dive strategy used when exploring the tree.
		/// </summary>
		public int Dive {
			get {return (int) _Dive.get();}
			set {_Dive.set(value);}
			}
		
		/// <summary>
		/// File name for saving the one or more model formulations that can be submitted to
		/// the desired parallel optimizer to solve the problem in the desired solution mode.
		/// </summary>
		public int File {
			get {return (int) _File.get();}
			set {_File.set(value);}
			}
			
		/// <summary>
		/// Controls the use of the feasibility pump heuristic.
		/// </summary>
		public int FPHeur {
			get {return (int) _FPHeur.get();}
			set {_FPHeur.set(value);}
			}
			
		/// <summary>
		/// Frequency with which CPLEX applies its node heuristic.
		/// </summary>
		public int HeuristicFreq {
			get {return (int) _HeuristicFreq.get();}
			set {_HeuristicFreq.set(value);}
			}
			
		/// <summary>
		/// Invokes computation of requested number of statistics on the conditioning of the basis matrix.
		/// </summary>
		public int KappaStats {
			get {return (int) _KappaStats.get();}
			set {_KappaStats.set(value);}
			}

		/// <summary>
		/// Determines whether or not CPLEX applies the local branching heuristic.
		/// </summary>
		public bool LBHeur {
			// Boolean parameters are stored as integers: any nonzero value reads as true.
			get {return 0 != (int) _LBHeur.get();}
			set {_LBHeur.set(value);}
			}

		/// <summary>
		/// Strategy for solving mixed integer quadratically constrained programming (MIQCP)
		/// problems to global optimality. MIQCPStrat=0, CPLEX's default (recommended) solve strategy.
		/// defers important decisions on how to solve the problem and which algorithm to invoke to
		/// solve it to the other parameter settings associated with MIP and LP algorithms. CPLEX
		/// explores and analyzes the character of its MIQCP model and determines automatically
		/// the best solution strategy to be followed. When MIQCPStrat=1, CPLEX directly applies a
		/// branch and cut algorithm to solve MIQCP problems to global optimality. It allows some
		/// quadratic constraints to be relaxed during the initial node, resulting in solution of only
		/// linear programming problems at that stage. Quadratic constraints are used in the second and
		/// all subsequent nodes. When MIQCPStrat=2, CPLEX forgoes the quadratically constrained
		/// rows (QC rows) in the initial node, and then includes a mixture of QC and regular rows (rows
		/// with only linear coefficients) in all successive nodes, without distinction. QC rows are
		/// included up to a (specific) maximum allowed number of QC rows per node in the node
		/// problem.
		/// </summary>
		public int MIQCPStrat {
			get {return (int) _MIQCPStrat.get();}
			set {_MIQCPStrat.set(value);}
			}
		
		/// <summary>
		/// Algorithm for selecting unexplored nodes. If NodeSelect is 0 (zero), a depth-first search
		/// strategy is used. A value of 1 (one) means the best bound rule is followed, and specifies that
		/// explorations are done in the direction that will produce the lowest objective function value. In
		/// some cases, the best estimate node selection method may be faster in reaching an integer
		/// solution than the best bound strategy.
		/// </summary>
		public NodeSelection NodeSelect {
			// Uses the same map translation as Branch; an engine value outside the map depends on
			// int2enum's handling.
			get {return (NodeSelection) OneParam.int2enum(_NodeSelection.map,(int) _NodeSelect.get());}
			set {_NodeSelect.set(OneParam.enum2int(_NodeSelection.map,(int) value));}
			}

		/// <summary>
		/// Determines whether or not CPLEX should consider any user specified ordering of 0-1 integer variables.
		/// </summary>
		public bool Order {
			get {return 0 != (int) _Order.get();}
			set {_Order.set(value);}
			}
		
		/// <summary>
		/// Controls the presolve performed at the nodes of the tree.
		/// </summary>
		public int PresolveNode {
			get {return (int) _PresolveNode.get();}
			set {_PresolveNode.set(value);}
			}
		
		/// <summary>
		/// Level of probing performed on binary variables.
		/// </summary>
		public int Probe {
			get {return (int) _Probe.get();}
			set {_Probe.set(value);}
			}
		
		/// <summary>
		/// Frequency with which CPLEX applies the relaxation induced neighborhood search heuristic.
		/// </summary>
		public int RINSHeur {
			get {return (int) _RINSHeur.get();}
			set {_RINSHeur.set(value);}
			}
		
		/// <summary>
		/// Specifies the policy that should be followed while the optimization proceeds and sufficient node file size
		/// threshold is reached. If Search = 0 (zero), the node file may grow large in relation to the size of
		/// the original problem.A value of 1 (one) limits the size of the node files by continually devising strategies that do not
		/// violate the memory constraints. This can be particularly effective for problems that generate a large number on nodes.
		/// </summary>
		public int Search {
			get {return (int) _Search.get();}
			set {_Search.set(value);}
			}
		
		/// <summary>
		/// Determines the initial algorithm that CPLEX invokes on the first optimization of an MIP subproblem (that is, beyond
		/// the root node) after preprocessing and solution of the corresponding LP relaxation.
		/// </summary>
		public AlgorithmKind StartAlgorithm {
			// StartAlgorithm and SubAlgorithm share one map for AlgorithmKind, so both accept and
			// return the same set of values.
			get {return (AlgorithmKind) OneParam.int2enum(_AlgorithmKind.map,(int) _StartAlgorithm.get());}
			set {_StartAlgorithm.set(OneParam.enum2int(_AlgorithmKind.map,(int) value));}
			}
		
		/// <summary>
		/// Determines the optimizer (CPLEX simplex, barrier, sifting, concurrent, and network, defined in the
		/// Algorithm enum) that CPLEX applies to the first LP subproblem (that is, beyond the root node)
		/// after preprocessing, and solution of the corresponding LP relaxation, has completed. If
		/// subsequent subproblems require an alternative algorithm, CPLEX reverts to using the default
		/// LP algorithm for those subproblems.
		/// </summary>
		public AlgorithmKind SubAlgorithm {
			get {return (AlgorithmKind) OneParam.int2enum(_AlgorithmKind.map,(int) _SubAlgorithm.get());}
			set {_SubAlgorithm.set(OneParam.enum2int(_AlgorithmKind.map,(int) value));}
			}
		
		/// <summary>
		/// Branching variable selection strategy. VariableSelect=0, allows CPLEX to select the fractional variable
		/// with the maximum integer infeasibility. VariableSelect=-1 and VariableSelect=-2 are generally more
		/// aggressive variable priority strategies than 0; the "up" and "down" strategies, respectively, are often very efective
		/// in producing integral solutions. VariableSelect=-3 tends to be an effective interrogation mechanism that probes at the
		/// problem by, first, attempting to apply an "up" strategy and then to use a "down" strategy, favoring one of
		/// the two outcomes. If CPLEX discovers that one direction is less fruitful, it simply pursues the alternative.
		/// VariableSelect=3 uses pseudo reduced costs to be an effective branching variable selection strategy, and applies a
		/// specialized mechanism that adjusts the variable selection criterion for different subproblems on the tree.
		/// </summary>
		public VariableSelection VariableSelect {
			get {return (VariableSelection) OneParam.int2enum(_VariableSelection.map,(int) _VariableSelect.get());}
			set {_VariableSelect.set(OneParam.enum2int(_VariableSelection.map,(int) value));}
			}
		
	}
	
	}
