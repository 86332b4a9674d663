/*
 * Wraps a CPLEX error message and keeps its numeric status code, readable through status.
 */
namespace SolverFoundation.Plugin.Cplex{
	using Msf = Microsoft.SolverFoundation.Common;

	public class CplexException: Msf.MsfException{
		private int _status;
		public CplexException(int status, string msg) : base(msg){
			_status = status;
		}
		public int status {
			get{
				return _status;
			}
		}
	}
}
