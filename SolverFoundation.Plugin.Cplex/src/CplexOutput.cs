using System;
using ILOG.CPLEX;

namespace SolverFoundation.Plugin.Cplex
{
	/// <summary>
	/// Maps Write members to engine integers 0 to 4, in enum order.
	/// </summary>
	internal static class _Write {
		public static int [] map = new int [] { 0,1,2,3,4 };
	}


	/// <summary>
	/// Options that control the files CPLEX writes.
	/// </summary>
	public class CplexOutput {
		private OneParam _MPSLong = new OneParam (1081);
		private OneParam _WriteLevel = new OneParam (1114);
		
		/// <summary>
		/// The output format for fixed-format and free-format MPS file.
		/// </summary>
		public bool MPSLong {
			get {return 0 != (int) _MPSLong.get();}
			set {_MPSLong.set(value);}
			}
		
		/// <summary>
		/// Output file level of detail and whether it displays on the screen as well.
		/// </summary>
		public Write WriteLevel {
			get {return (Write) OneParam.int2enum (_Write.map,(int) _WriteLevel.get());}
			set {_WriteLevel.set(OneParam.enum2int (_Write.map,(int) value));}
			}
			
		internal CplexOutput() {}
		/// <summary>
		/// Null loads defaults; otherwise the two parameters are copied from cp.
		/// </summary>
		internal CplexOutput (CplexOutput cp) {
			if (cp == null) {
				setDefaults();
				return;
				}
			_MPSLong = new OneParam(cp._MPSLong);
			_WriteLevel = new OneParam(cp._WriteLevel);
			}
		/// <summary>
		/// Same default loading through a temporary environment.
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
			_MPSLong.init(env);
			_WriteLevel.init(env);
			}
		internal void apply (IntPtr env) {
			_MPSLong.apply(env);
			_WriteLevel.apply(env);
			}
		
		/// <exclude />
		public override string ToString () {
			String s = "CplexOutput(";
			s += "MPSLong";
			s += " = ";
			s += MPSLong;
			s += ", ";
			s += "WriteLevel";
			s += " = ";
			s += WriteLevel;
			s += ")";
			return s;
			}
		}
	}
