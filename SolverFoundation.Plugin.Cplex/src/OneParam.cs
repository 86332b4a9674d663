namespace SolverFoundation.Plugin.Cplex {
	using System;
	using ILOG.CPLEX;

	/// <summary>
	/// Holds one CPLEX parameter: its number, its type as discovered at init, its value, and
	/// whether the caller changed it.
	/// </summary>
	class OneParam {

		enum Type {
			Int, Dbl, Str
		}

		private bool chg;
		int id;
		Type type;
		object val;
        
		public OneParam(int pnum) { id = pnum; }

		/// <summary>
		/// Deep copy. For a string parameter a null value throws NullReferenceException at Clone.
		/// </summary>
		public OneParam(OneParam p) {
			this.chg = p.chg;
			this.id = p.id;
			this.type = p.type;
			if (this.type == Type.Int) val = (int) p.val;
			else if (this.type == Type.Dbl) val = (double) p.val;
			else val = ((string) p.val).Clone();
		}

		internal void init(nint env) {
			int[] result = new int[1];
			int t;
			double d;
			string s;
			ILOG.CPLEX.CplexStubs.CPXgetparamtype(env, id, result);
			// A CPLEX type code of 1 (or 4, a 64-bit integer) means integer and 2 means double. Any
			// other code is read as a string.
			if (result[0] == 1 || result[0] == 4) { 
				t = 0;
				ILOG.CPLEX.CplexStubs.CPXgetintparam(env, id, ref t);
				val = t;
				type = Type.Int;
			} else if (result[0] == 2) { 
				d = 0.0;
				ILOG.CPLEX.CplexStubs.CPXgetdblparam(env, id, ref d);
				val = d;
				type = Type.Dbl;
			} else { 
				s = null;
				ILOG.CPLEX.CplexStubs.CPXgetstrparam(env, id, ref s);
				val = s;
				type = Type.Str;
			} 
		}

		internal void apply(nint env) {
			if (chg) {
				if (type == Type.Int) {
					try { 
                        ILOG.CPLEX.CplexStubs.CPXsetintparam(env, id, (int) this.val);
					} 
					catch (Exception ) {
						if ((bool) this.val)
							ILOG.CPLEX.CplexStubs.CPXsetintparam(env, id, 1);
						else
							ILOG.CPLEX.CplexStubs.CPXsetintparam(env, id, 0);
					}
				} else if (type == Type.Dbl)
					ILOG.CPLEX.CplexStubs.CPXsetdblparam(env, id, (double) val);
				else
					ILOG.CPLEX.CplexStubs.CPXsetstrparam(env, id, (string) val);
			}
		}

		public object get() {
			return val;
		}

		/// <summary>
		/// Marks the parameter as changed, so apply will write it even when the new value equals
		/// the default.
		/// </summary>
		public void set(object obj) {
			this.chg = true;
			this.val = obj;
		}


		/// <summary>
		/// 	Returns the enum ordinal for the given int.
		/// </summary>
		///
		/// <param name = "map">
		/// the int->enum map.
		/// </param>
		///
		/// <param name = "ind">
		/// the int value.
		/// </param>
		/// <returns></returns>
		internal static int int2enum(int[] map, int ind) {
			// Linear search through the map. It returns the first matching index, or -1 when no
			// entry matches.
			for (int i = 0; i < map.Length; i++)
				if (map[i] == ind) return i;
			return -1;
		}

		/// <summary>
		/// 	Returns the int for the given enum ordinal.
		/// </summary>
		///
		/// <param name = "map">
		/// the int->enum map.
		/// </param>
		///
		/// <param name = "enumval">
		/// the enum value.
		/// </param>
		/// <returns></returns>
		internal static int enum2int(int[] map, int enumval) {
			return map[enumval];
		}
	}
}
