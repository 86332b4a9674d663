using System;
using ILOG.CPLEX;

namespace SolverFoundation.Plugin.Cplex
{
	/// <summary>
	/// Various limits that directly affect behaviour of the MIP solver
	/// </summary>
	public class CplexMIPLimit {
		/// <summary>
		/// Groups MIP limits; the same init/apply/copy pattern as CplexMIPStrategy applies, and the
		/// field list must be kept identical across all of those members.
		/// </summary>
		private OneParam _AggForCut = new OneParam (2054);
		private OneParam _AuxRootThreads = new OneParam (2139);
		private OneParam _CutPasses = new OneParam (2056);
		private OneParam _CutsFactor = new OneParam (2033);
		private OneParam _EachCutLimit = new OneParam (2102);
		private OneParam _GomoryCand = new OneParam (2048);
		private OneParam _GomoryPass = new OneParam (2050);
		private OneParam _Nodes = new OneParam (2017);
		private OneParam _PolishTime = new OneParam (2066);
		private OneParam _Populate = new OneParam (2108);
		private OneParam _ProbeTime = new OneParam (2065);
		private OneParam _RepairTries = new OneParam (2067);
		private OneParam _Solutions = new OneParam (2015);
		private OneParam _StrongCand = new OneParam (2045);
		private OneParam _StrongIt = new OneParam (2046);
		private OneParam _SubMIPNodeLim = new OneParam (2062);
		private OneParam _TreeMemory = new OneParam (2027);

		internal CplexMIPLimit () {}
			
		/// <summary>
		/// Null loads engine defaults; otherwise each OneParam of cp is copied.
		/// </summary>
		internal CplexMIPLimit (CplexMIPLimit cp) {
			if (cp == null) {
				setDefaults();
				return;
				}
			_AggForCut = new OneParam(cp._AggForCut);
			_AuxRootThreads = new OneParam(cp._AuxRootThreads);
			_CutPasses = new OneParam(cp._CutPasses);
			_CutsFactor = new OneParam(cp._CutsFactor);
			_EachCutLimit = new OneParam(cp._EachCutLimit);
			_GomoryCand = new OneParam(cp._GomoryCand);
			_GomoryPass = new OneParam(cp._GomoryPass);
			_Nodes = new OneParam(cp._Nodes);
			_PolishTime = new OneParam(cp._PolishTime);
			_Populate = new OneParam(cp._Populate);
			_ProbeTime = new OneParam(cp._ProbeTime);
			_RepairTries = new OneParam(cp._RepairTries);
			_Solutions = new OneParam(cp._Solutions);
			_StrongCand = new OneParam(cp._StrongCand);
			_StrongIt = new OneParam(cp._StrongIt);
			_SubMIPNodeLim = new OneParam(cp._SubMIPNodeLim);
			_TreeMemory = new OneParam(cp._TreeMemory);
			}
		/// <summary>
		/// Opens a temporary environment only to read defaults; a failed open throws before init
		/// runs.
		/// </summary>
		private void setDefaults () {
			int status = 0;
			IntPtr env = CplexStubs.CPXopenCPLEX(ref status);
			if (status != 0) {
			  String msg = CplexStubs.CPXgeterrorstring(env,status);
			  throw new CplexException(status,msg);
			  }
			init(env);
			IntPtr [] a = { env };
			CplexStubs.CPXcloseCPLEX (a);
			}
		internal void init(IntPtr env) {
			_AggForCut.init(env);
			_AuxRootThreads.init(env);
			_CutPasses.init(env);
			_CutsFactor.init(env);
			_EachCutLimit.init(env);
			_GomoryCand.init(env);
			_GomoryPass.init(env);
			_Nodes.init(env);
			_PolishTime.init(env);
			_Populate.init(env);
			_ProbeTime.init(env);
			_RepairTries.init(env);
			_Solutions.init(env);
			_StrongCand.init(env);
			_StrongIt.init(env);
			_SubMIPNodeLim.init(env);
			_TreeMemory.init(env);
			}

		internal void apply (IntPtr env) {
			_AggForCut.apply(env);
			_AuxRootThreads.apply(env);
			_CutPasses.apply(env);
			_CutsFactor.apply(env);
			_EachCutLimit.apply(env);
			_GomoryCand.apply(env);
			_GomoryPass.apply(env);
			_Nodes.apply(env);
			_PolishTime.apply(env);
			_Populate.apply(env);
			_ProbeTime.apply(env);
			_RepairTries.apply(env);
			_Solutions.apply(env);
			_StrongCand.apply(env);
			_StrongIt.apply(env);
			_SubMIPNodeLim.apply(env);
			_TreeMemory.apply(env);
			}
		
		/// <exclude />
		public override string ToString () {
			// Diagnostic listing of every limit, in the same order as the fields.
			String s = "CplexMIPLimit(";
			s += "AggForCut";
			s += " = ";
			s += AggForCut;
			s += ", ";
			s += "AuxRootThreads";
			s += " = ";
			s += AuxRootThreads;
			s += ", ";
			s += "CutPasses";
			s += " = ";
			s += CutPasses;
			s += ", ";
			s += "CutsFactor";
			s += " = ";
			s += CutsFactor;
			s += ", ";
			s += "EachCutLimit";
			s += " = ";
			s += EachCutLimit;
			s += ", ";
			s += "GomoryCand";
			s += " = ";
			s += GomoryCand;
			s += ", ";
			s += "GomoryPass";
			s += " = ";
			s += GomoryPass;
			s += ", ";
			s += "Nodes";
			s += " = ";
			s += Nodes;
			s += ", ";
			s += "PolishTime";
			s += " = ";
			s += PolishTime;
			s += ", ";
			s += "Populate";
			s += " = ";
			s += Populate;
			s += ", ";
			s += "ProbeTime";
			s += " = ";
			s += ProbeTime;
			s += ", ";
			s += "RepairTries";
			s += " = ";
			s += RepairTries;
			s += ", ";
			s += "Solutions";
			s += " = ";
			s += Solutions;
			s += ", ";
			s += "StrongCand";
			s += " = ";
			s += StrongCand;
			s += ", ";
			s += "StrongIt";
			s += " = ";
			s += StrongIt;
			s += ", ";
			s += "SubMIPNodeLim";
			s += " = ";
			s += SubMIPNodeLim;
			s += ", ";
			s += "TreeMemory";
			s += " = ";
			s += TreeMemory;
			s += ")";
			return s;
			}
			
		//Key CPLEX parameter properties below this comment
		
		/// <summary>
		/// How aggressively CPLEX should generate cutting planes and clique cuts. For instance, if AggForCut=1, cuts are
		/// added until all explicit linear dependencies in the constraints are exhausted. Increasing values of AggForCut
		/// lead to increasingly further applications of linear combinations of constraints to tighten the
		/// problem formulation. This parameter allows CPLEX to find such linear combinations and to
		/// eliminate variables, constraints, or both, through substitution. Values of AggForCut less than
		/// -1, such as -5, cause CPLEX to refrain from any linear combination of more than five constraints.
		/// </summary>
		public int AggForCut {
			get {return (int) _AggForCut.get();}
			set {_AggForCut.set(value);}
			}
		
		/// <summary>
		/// Number of auxiliary threads CPLEX may use while solving the root node.
		/// </summary>
		public int AuxRootThreads {
			get {return (int) _AuxRootThreads.get();}
			set {_AuxRootThreads.set(value);}
			}
		
		/// <summary>
		/// Number of cut passes that CPLEX should take on the root node after preprocessing. CutPasses=-1 turns off
		/// cut generation completely. When CutPasses turns out to be =0, CPLEX exercises its discretion to
		/// generate as many cut passes as it considers necessary. Additional passes that produce further
		/// bound improvements may be applied. When CutPasses=n, each subsequent node goes through (up
		/// to) an additional n number of passes for further cut generation.
		/// </summary>
		public int CutPasses {
			get {return (int) _CutPasses.get();}
			set {_CutPasses.set(value);}
			}
		
		/// <summary>
		/// Limit on the number of cuts that may be added, as a multiple of the original number of rows.
		/// </summary>
		public double CutsFactor {
			// Read as double because the engine stores this limit as a real-valued multiple.
			get {return (double) _CutsFactor.get();}
			set {_CutsFactor.set(value);}
			}
		
		/// <summary>
		/// Limits the number of cuts of each type added to the problem when CPLEX solves the root relaxation.
		/// EachCutLimit=1 allows only one cut of each type to be added to the problem at the root node. A
		/// value of 2 allows for two cuts of each type. A larger (smaller) value of EachCutLimit increases
		/// (restricts) the number of possible cut additions. EachCutLimit=0 causes no constraints of any
		/// particular cut type to be added to the problem at the root node.
		/// </summary>
		public int EachCutLimit {
			get {return (int) _EachCutLimit.get();}
			set {_EachCutLimit.set(value);}
			}
		
		/// <summary>
		/// Determines the number of Gomory cuts that are considered in a pass. GomoryCand=200, for
		/// instance, allows up to 200 Gomory CutsPasses constraints to be added. When CutPasses > 1, the
		/// allowed Gomory cut candidate pool for every successive cut pass is set to be smaller, with the
		/// expectation that fewer constraints will be added in successive passes.
		/// </summary>
		public int GomoryCand {
			get {return (int) _GomoryCand.get();}
			set {_GomoryCand.set(value);}
			}

		/// <summary>
		/// How aggressively CPLEX should be at adding Gomory cuts. A value of 0 (zero) never cuts, 1
		/// cuts moderately, and 3 cuts aggressively.
		/// </summary>
		public int GomoryPass {
			get {return (int) _GomoryPass.get();}
			set {_GomoryPass.set(value);}
			}
		
		/// <summary>
		/// Nodes denotes the maximum number of nodes solved for a mixed integer programming problem. If Nodes=n, for all integers n, it defines the ceiling on the number of nTM NODE
		/// SEARCH LIMIT message strings that CPLEX will reveal on the screen. The above message appears when the Nodes limit on node searches is reached before the problem is solved to
		/// (within) optimality. The message can be turned off by setting Nodes=-1.
		/// </summary>
		public int Nodes {
			get {return (int) _Nodes.get();}
			set {_Nodes.set(value);}
			}
		
		/// <summary>
		/// Time limit (in CPU seconds) that CPLEX should spend solving a MIP feasibility search problem.
		/// </summary>
		public double PolishTime {
			get {return (double) _PolishTime.get();}
			set {_PolishTime.set(value);}
			}
		
		/// <summary>
		/// In populate mode, how many solutions CPLEX should strive toward finding.
		/// </summary>
		public int Populate {
			get {return (int) _Populate.get();}
			set {_Populate.set(value);}
			}
			
		/// <summary>
		/// Time limit (in CPU seconds) that CPLEX should spend during preprocessing.
		/// </summary>
		public double ProbeTime {
			get {return (double) _ProbeTime.get();}
			set {_ProbeTime.set(value);}
			}
		
		/// <summary>
		/// How many attempts CPLEX should take to repair a primal infeasible solution by solving a modified
		/// mixed integer problem with the original objective function.
		/// </summary>
		public int RepairTries {
			get {return (int) _RepairTries.get();}
			set {_RepairTries.set(value);}
			}
		
		/// <summary>
		/// Limit used by CPLEX for stopping dive attempts that follow each mixed integer cut. The
		/// Solutions parameter counts only integral solutions found that have improved by at least the
		/// integrality tolerance over the previous best integral solutions. Setting Solutions=-1 stops CPLEX from looking for integral
		/// solutions after any additional cutting planes beyond the root cutting plane iterations have taken place. While Solutions=-1 will
		/// give a time efective image of the proceedings, it may not work well for difficult
		/// mixed integer beasts.
		/// </summary>
		public int Solutions {
			get {return (int) _Solutions.get();}
			set {_Solutions.set(value);}
			}

		/// <summary>
		/// Number of branches CPLEX performs at the root node during strong branching. StrongCand=10, for
		/// instance, tells CPLEX to perform up to 10 strong branches at the root node. The StrongCand pool
		/// is reduced dynamically during the course of the root node strong branching execution, if a clear
		/// cut incumbent condition has arisen for which further pursuit is not worth wasting time over.
		/// </summary>
		public int StrongCand {
			get {return (int) _StrongCand.get();}
			set {_StrongCand.set(value);}
			}

		/// <summary>
		/// Number of child LPs that CPLEX should solve for each variable when diagnosing the root node
		/// during strong branching. StrongIt=2, for instance, allows CPLEX to perform two iterations per CPLEX
		/// LP switch for the next LP during the diagnostic phase for each node being evaluated for
		/// branching. If an integer value n is assigned to this parameter, CPLEX performs n iterations per
		/// CPLEX LP switch.
		/// </summary>
		public int StrongIt {
			get {return (int) _StrongIt.get();}
			set {_StrongIt.set(value);}
			}
			
		/// <summary>
		/// Integer limit on the number of nodes CPLEX should perform on a completion.
		/// </summary>
		public int SubMIPNodeLim {
			get {return (int) _SubMIPNodeLim.get();}
			set {_SubMIPNodeLim.set(value);}
			}
		
		/// <summary>
		/// Maximum amount of memory (in megabytes) CPLEX will use for a MIP tree.
		/// </summary>
		public double TreeMemory {
			// Held as double, so fractional memory limits are passed through unchanged.
			get {return (double) _TreeMemory.get();}
			set {_TreeMemory.set(value);}
			}
		}
	}
