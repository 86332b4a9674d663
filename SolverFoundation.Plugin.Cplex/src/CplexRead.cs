using System;
using ILOG.CPLEX;

namespace SolverFoundation.Plugin.Cplex
{
	/// <summary>
	/// Parameters affecting the loading and pre-processing of mixed integer optimization search problems.
	/// </summary>
	public class CplexRead {
		/// <summary>
		/// Parameters in the 1000 and 4000 ranges, unlike the 2000-range MIP parameters, handled
		/// with the same init/apply pattern.
		/// </summary>
		private OneParam _Constraints = new OneParam (1021);
		private OneParam _DataCheck = new OneParam (1056);
		private OneParam _Nonzeros = new OneParam (1024);
		private OneParam _QPNonzeros = new OneParam (4001);
		private OneParam _Scale = new OneParam (1034);
		private OneParam _Variables = new OneParam (1023);

		internal CplexRead() {}
		/// <summary>
		/// Null loads defaults; otherwise the parameters are copied from cp.
		/// </summary>
		internal CplexRead (CplexRead cp) {
			if (cp == null) {
				setDefaults();
				return;
				}
			_Constraints = new OneParam(cp._Constraints);
			_DataCheck    = new OneParam(cp._DataCheck)   ;
			_Nonzeros = new OneParam(cp._Nonzeros);
			_QPNonzeros   = new OneParam(cp._QPNonzeros)  ;
			_Scale        = new OneParam(cp._Scale)       ;
			_Variables    = new OneParam(cp._Variables)   ;
			}
		/// <summary>
		/// Temporary environment used only to read default values, closed after init.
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
			_Constraints.init(env);
			_DataCheck.init(env);
			_Nonzeros.init(env);
			_QPNonzeros.init(env);
			_Scale.init(env);
			_Variables.init(env);
			}
		internal void apply (IntPtr env) {
			_Constraints.apply(env);
			_DataCheck.apply(env);
			_Nonzeros.apply(env);
			_QPNonzeros.apply(env);
			_Scale.apply(env);
			_Variables.apply(env);
			}
		
		/// <exclude />
		public override string ToString () {
			String s = "CplexRead(";
			s += "Constraints";
			s += " = ";
			s += Constraints;
			s += ", ";
			s += "DataCheck";
			s += " = ";
			s += DataCheck;
			s += ", ";
			s += "Nonzeros";
			s += " = ";
			s += Nonzeros;
			s += ", ";
			s += "QPNonzeros";
			s += " = ";
			s += QPNonzeros;
			s += ", ";
			s += "Scale";
			s += " = ";
			s += Scale;
			s += ", ";
			s += "Variables";
			s += " = ";
			s += Variables;
			s += ")";
			return s;
			}
		
		//Key CPLEX parameter properties below this comment
		
		
		/// <summary>
		/// The maximum number of constraints that can be accomodated should the problem change in the future.
		/// </summary>
		public int Constraints {
			get {return (int) _Constraints.get();}
			set {_Constraints.set(value);}
			}
		/// <summary>
		/// Way in which input data are examined for consistency with the variables.
		/// </summary>
		public bool DataCheck {
			get {return 0 != (int) _DataCheck.get();}
			set {_DataCheck.set(value);}
			}
		/// <summary>
		/// The maximum number of nonzeros that can be accomodated in the constraint matrix should the problem change in the future.
		/// </summary>
		public int Nonzeros {
			get {return (int) _Nonzeros.get();}
			set {_Nonzeros.set(value);}
			}
		/// <summary>
		/// Maximum number of nonzeros in Q should the problem change in the future.
		/// </summary>
		public int QPNonzeros {
			get {return (int) _QPNonzeros.get();}
			set {_QPNonzeros.set(value);}
			}
		/// <summary>
		/// How the problem is to be scaled before optimization.
		/// </summary>
		public int Scale {
			get {return (int) _Scale.get();}
			set {_Scale.set(value);}
			}
		/// <summary>
		/// The maximum number of variables that can be accomodated should the problem change in the future.
		/// </summary>
		public int Variables {
			get {return (int) _Variables.get();}
			set {_Variables.set(value);}
			}
		}
}
