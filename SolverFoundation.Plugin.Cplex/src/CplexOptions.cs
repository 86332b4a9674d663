/*
 * Groups solver settings into five option classes, each holding one OneParam field per setting,
 * built from an integer id, plus static integer maps that the enum-typed properties convert
 * through. Every class follows one pattern. The parameterless constructor keeps only the field
 * initializers. The copy constructor either clones each field or, given null, calls setDefaults,
 * which opens a temporary CPLEX environment, passes it to init and closes it again. apply later
 * hands a caller's environment to every field, and typed properties read and write values through
 * each field's get and set.
 */
namespace SolverFoundation.Plugin.Cplex {
    using System;

    /// <summary>
    /// Holds fourteen settings: seven exposed as int, two as bool and five as enums converted
    /// through the static maps at the end of the namespace. Adding a setting means touching the
    /// copy constructor, init, apply, the field list, ToString and a property, since each keeps its
    /// own explicit list of fields.
    /// </summary>
    public class CplexPresolve {
        /// <summary>
        /// Internal, so only code in this assembly creates instances; this one runs just the field
        /// initializers, so each OneParam is built from its id alone and no environment is opened.
        /// </summary>
        internal CplexPresolve() {}

        /// <summary>
        /// Produces either a clone of cp or, when cp is null, a set read from a fresh environment.
        /// Field initializers have already run when this body starts, so each field first holds a
        /// OneParam built from its id and is then replaced here.
        /// </summary>
        internal CplexPresolve(CplexPresolve cp) {
            // A null source goes to setDefaults, which throws CplexException if an environment
            // cannot be opened; the return skips the copying below, so the fields keep their
            // initializer objects after init has run on them.
            if (cp == null) { setDefaults(); return; }

            // Each field gets a new OneParam built from the source's field, so this instance never
            // holds the same OneParam object as cp. A field missing from this list would keep the
            // initializer's object instead of the source's values.
            _Aggregator = new OneParam(cp._Aggregator);
            _BoundStrength = new OneParam(cp._BoundStrength);
            _CoeffReduce = new OneParam(cp._CoeffReduce);
            _Dependency = new OneParam(cp._Dependency);
            _Dual = new OneParam(cp._Dual);
            _Fill = new OneParam(cp._Fill);
            _Linear = new OneParam(cp._Linear);
            _NumPass = new OneParam(cp._NumPass);
            _Presolve = new OneParam(cp._Presolve);
            _QPMakePSD = new OneParam(cp._QPMakePSD);
            _Reduce = new OneParam(cp._Reduce);
            _Relax = new OneParam(cp._Relax);
            _RepeatPresolve = new OneParam(cp._RepeatPresolve);
            _Symmetry = new OneParam(cp._Symmetry);
        }

        /// <summary>
        /// Opens an environment only so every field can init from it, then closes it in the same
        /// call; the handle is a local and is not stored on this object.
        /// </summary>
        private void setDefaults() {
            // status starts at 0 and goes by ref so CPXopenCPLEX can report a failure code in it;
            // env receives the returned handle.
            int status = 0; IntPtr env;
            env = ILOG.CPLEX.CplexStubs.CPXopenCPLEX(ref status);
            // Any non-zero status is treated as failure: the code is turned into message text
            // through CPXgeterrorstring with the returned env, and both go into the
            // CplexException, so init and the close are not reached.
            if (status != 0) {
                string msg = ILOG.CPLEX.CplexStubs.CPXgeterrorstring(env, status);
                throw new CplexException(status, msg);
            }
            // Runs only after a zero status, so init always receives the handle from a successful
            // open.
            init(env);
            // CPXcloseCPLEX takes the handle wrapped in a one-element array rather than the bare
            // IntPtr.
            IntPtr[] envs = {env};
            ILOG.CPLEX.CplexStubs.CPXcloseCPLEX(envs);
        }

        /// <summary>
        /// Passes one environment to each of the fourteen fields in declaration order; in this file
        /// setDefaults is the caller, with an environment it closes right after.
        /// </summary>
        internal void init(IntPtr env) {
            _Aggregator.init(env);
            _BoundStrength.init(env);
            _CoeffReduce.init(env);
            _Dependency.init(env);
            _Dual.init(env);
            _Fill.init(env);
            _Linear.init(env);
            _NumPass.init(env);
            _Presolve.init(env);
            _QPMakePSD.init(env);
            _Reduce.init(env);
            _Relax.init(env);
            _RepeatPresolve.init(env);
            _Symmetry.init(env);
        }

        /// <summary>
        /// Mirror of init: hands a caller-supplied environment to the same fourteen fields in the
        /// same order. A field left out here would still show its value through its property and
        /// ToString but would never be given the environment.
        /// </summary>
        internal void apply(IntPtr env) {
            _Aggregator.apply(env);
            _BoundStrength.apply(env);
            _CoeffReduce.apply(env);
            _Dependency.apply(env);
            _Dual.apply(env);
            _Fill.apply(env);
            _Linear.apply(env);
            _NumPass.apply(env);
            _Presolve.apply(env);
            _QPMakePSD.apply(env);
            _Reduce.apply(env);
            _Relax.apply(env);
            _RepeatPresolve.apply(env);
            _Symmetry.apply(env);
        }

        /// <summary>
        /// Each field is built from a fixed integer id; copies made by the copy constructor derive
        /// from these objects, so a clone keeps the same ids.
        /// </summary>
        private OneParam _Aggregator = new OneParam(1003);
        private OneParam _BoundStrength = new OneParam(2029);
        private OneParam _CoeffReduce = new OneParam(2004);
        private OneParam _Dependency = new OneParam(1008);
        private OneParam _Dual = new OneParam(1044);
        private OneParam _Fill = new OneParam(1002);
        private OneParam _Linear = new OneParam(1058);
        private OneParam _NumPass = new OneParam(1052);
        private OneParam _Presolve = new OneParam(1030);
        private OneParam _QPMakePSD = new OneParam(4010);
        private OneParam _Reduce = new OneParam(1057);
        private OneParam _Relax = new OneParam(2034);
        private OneParam _RepeatPresolve = new OneParam(2064);
        private OneParam _Symmetry = new OneParam(2059);

        /// <summary>
        /// Reads every value through the public properties, not the fields, so enum settings print
        /// by their enum name, or their number when undefined, and Presolve and QPMakePSD print as
        /// True or False. The result looks like CplexPresolve(Aggregator = 1, BoundStrength = ...),
        /// entries joined by a comma and space, none after Symmetry.
        /// </summary>
        public override string ToString() {
            string rslt = "CplexPresolve(" 
                + "Aggregator" + " = " + Aggregator + ", " 
                + "BoundStrength" + " = " + BoundStrength + ", " 
                + "CoeffReduce" + " = " + CoeffReduce + ", " 
                + "Dependency" + " = " + Dependency + ", " 
                + "Dual" + " = " + Dual + ", " 
                + "Fill" + " = " + Fill + ", " 
                + "Linear" + " = " + Linear + ", " 
                + "NumPass" + " = " + NumPass + ", " 
                + "Presolve" + " = " + Presolve + ", " 
                + "QPMakePSD" + " = " + QPMakePSD + ", " 
                + "Reduce" + " = " + Reduce + ", " 
                + "Relax" + " = " + Relax + ", " 
                + "RepeatPresolve" + " = " + RepeatPresolve + ", " 
                + "Symmetry" + " = " + Symmetry
                + ")"
              ;
            return rslt;
        }

        /// <summary>
        /// Plain int settings cast whatever get returns to int and pass the new value to set
        /// unchanged; no range is checked here.
        /// </summary>
        public int Aggregator { 
            get { return (int)_Aggregator.get(); } 
            set { _Aggregator.set(value); } }
        /// <summary>
        /// Enum settings convert both ways through one map: the getter gives int2enum the map and
        /// the raw int and casts the result to the enum, and the setter casts the enum to int and
        /// passes it through enum2int before set. BoundStrength and Relax both use _AutoOffOn.map.
        /// </summary>
        public AutoOffOn BoundStrength { 
            get { return (AutoOffOn)OneParam.int2enum(_AutoOffOn.map,(int)_BoundStrength.get()); } 
            set { _BoundStrength.set(OneParam.enum2int(_AutoOffOn.map,(int)value)); } }
        public int CoeffReduce { 
            get { return (int)_CoeffReduce.get(); } 
            set { _CoeffReduce.set(value); } }
        public int Dependency { 
            get { return (int)_Dependency.get(); } 
            set { _Dependency.set(value); } }
        /// <summary>
        /// Converts through _PresolveDual.map, which has the same entries as _AutoOffOn.map but is
        /// a separate array, so editing one does not change the other.
        /// </summary>
        public PresolveDual Dual { 
            get { return (PresolveDual)OneParam.int2enum(_PresolveDual.map, (int)_Dual.get()); } 
            set { _Dual.set(OneParam.enum2int(_PresolveDual.map, (int)value)); } }
        public int Fill { 
            get { return (int)_Fill.get(); } 
            set { _Fill.set(value); } }
        /// <summary>
        /// Uses _OffOn.map, the two-entry map with no -1 entry.
        /// </summary>
        public OffOn Linear { 
            get { return (OffOn)OneParam.int2enum(_OffOn.map,(int)_Linear.get()); } 
            set { _Linear.set(OneParam.enum2int(_OffOn.map,(int)value)); } }
        public int NumPass { 
            get { return (int)_NumPass.get(); } 
            set { _NumPass.set(value); } }
        /// <summary>
        /// The getter treats any non-zero stored int as true, so a stored 2 or -1 reads as true;
        /// the setter passes the bool itself to set, not 0 or 1.
        /// </summary>
        public bool Presolve { 
            get { return 0 != (int)_Presolve.get(); } 
            set { _Presolve.set(value); } }
        /// <summary>
        /// Same bool convention as Presolve: read as non-zero, written as a bool.
        /// </summary>
        public bool QPMakePSD { 
            get { return 0 != (int)_QPMakePSD.get(); } 
            set { _QPMakePSD.set(value); } }
        /// <summary>
        /// Getter and setter both go through _Reduction.map, so reordering that array changes the
        /// result for every Reduction value in both directions at once.
        /// </summary>
        public Reduction Reduce { 
            get { return (Reduction)OneParam.int2enum(_Reduction.map, (int)_Reduce.get()); } 
            set { _Reduce.set(OneParam.enum2int(_Reduction.map, (int)value)); } }
        public AutoOffOn Relax { 
            get { return (AutoOffOn)OneParam.int2enum(_AutoOffOn.map, (int)_Relax.get()); } 
            set { _Relax.set(OneParam.enum2int(_AutoOffOn.map, (int)value)); } }
        public int RepeatPresolve { 
            get { return (int)_RepeatPresolve.get(); } 
            set { _RepeatPresolve.set(value); } }
        public int Symmetry { 
            get { return (int)_Symmetry.get(); } 
            set { _Symmetry.set(value); } }
    } // CplexPresolve

    /// <summary>
    /// Holds five settings, AbsMIPGap, MIPGap and Time as doubles and Nodes and Solutions as ints,
    /// with the same construct, setDefaults, init and apply lifecycle as CplexPresolve.
    /// </summary>
    public class CplexPolishing {
        /// <summary>
        /// Declared before the constructors, though position does not matter: field initializers
        /// run before any constructor body.
        /// </summary>
        private OneParam _AbsMIPGap = new OneParam(2126);
        private OneParam _MIPGap = new OneParam(2127);
        private OneParam _Nodes = new OneParam(2128);
        private OneParam _Solutions = new OneParam(2129);
        private OneParam _Time = new OneParam(2130);

        /// <summary>
        /// Leaves the five fields as built from their ids, with no environment opened.
        /// </summary>
        internal CplexPolishing() {}

        /// <summary>
        /// Null reads defaults from a temporary environment through setDefaults; otherwise each of
        /// the five fields becomes a new OneParam built from the source's field.
        /// </summary>
        internal CplexPolishing(CplexPolishing cp) {
            if (cp == null) { setDefaults(); return; }

            _AbsMIPGap = new OneParam(cp._AbsMIPGap);
            _MIPGap = new OneParam(cp._MIPGap);
            _Nodes = new OneParam(cp._Nodes);
            _Solutions = new OneParam(cp._Solutions);
            _Time = new OneParam(cp._Time);
        }

        /// <summary>
        /// Same open, check, init and close sequence as in CplexPresolve; on a non-zero open status
        /// it throws CplexException before init runs.
        /// </summary>
        private void setDefaults() {
            int status = 0; IntPtr env;
            env = ILOG.CPLEX.CplexStubs.CPXopenCPLEX(ref status);
            if (status != 0) {
                string msg = ILOG.CPLEX.CplexStubs.CPXgeterrorstring(env, status);
                throw new CplexException(status, msg);
            }
            init(env);
            IntPtr[] envs = {env};
            ILOG.CPLEX.CplexStubs.CPXcloseCPLEX(envs);
        }

        /// <summary>
        /// Passes the environment to the five fields in declaration order.
        /// </summary>
        internal void init(IntPtr env) {
            _AbsMIPGap.init(env);
            _MIPGap.init(env);
            _Nodes.init(env);
            _Solutions.init(env);
            _Time.init(env);
        }

        /// <summary>
        /// Same five fields in the same order as init; a field added to the class must be added
        /// here too or it is never given the environment.
        /// </summary>
        internal void apply(IntPtr env) {
            _AbsMIPGap.apply(env);
            _MIPGap.apply(env);
            _Nodes.apply(env);
            _Solutions.apply(env);
            _Time.apply(env);
        }

        /// <summary>
        /// The string concatenation calls ToString on each value, so the doubles AbsMIPGap, MIPGap
        /// and Time print in the current culture's number format.
        /// </summary>
        public override string ToString() {
            string rslt = "CplexPolishing(" 
                + "AbsMIPGap" + " = " + AbsMIPGap + ", " 
                + "MIPGap" + " = " + MIPGap + ", " 
                + "Nodes" + " = " + Nodes + ", " 
                + "Solutions" + " = " + Solutions + ", " 
                + "Time" + " = " + Time
                + ")"
              ;
            return rslt;
        }

        /// <summary>
        /// Double settings cast whatever get returns to double and pass the new value to set as
        /// given.
        /// </summary>
        public double AbsMIPGap { 
            get { return (double)_AbsMIPGap.get(); } 
            set { _AbsMIPGap.set(value); } }
        public double MIPGap { 
            get { return (double)_MIPGap.get(); } 
            set { _MIPGap.set(value); } }
        public int Nodes { 
            get { return (int)_Nodes.get(); } 
            set { _Nodes.set(value); } }
        public int Solutions { 
            get { return (int)_Solutions.get(); } 
            set { _Solutions.set(value); } }
        public double Time { 
            get { return (double)_Time.get(); } 
            set { _Time.set(value); } }
    } // CplexPolishing

    /// <summary>
    /// Five settings: AbsGap and RelGap as doubles; Capacity, Intensity and Replace as plain ints
    /// with no enum map. Same lifecycle as the other option classes.
    /// </summary>
    public class CplexMIPSolution {
        private OneParam _AbsGap = new OneParam(2106);
        private OneParam _Capacity = new OneParam(2103);
        private OneParam _Intensity = new OneParam(2107);
        private OneParam _RelGap = new OneParam(2105);
        private OneParam _Replace = new OneParam(2104);

        /// <summary>
        /// Keeps only the field initializers.
        /// </summary>
        internal CplexMIPSolution() {}

        /// <summary>
        /// Null goes to setDefaults; otherwise each of the five fields is rebuilt from the source's
        /// matching field.
        /// </summary>
        internal CplexMIPSolution(CplexMIPSolution cp) {
            if (cp == null) { setDefaults(); return; }

            _AbsGap = new OneParam(cp._AbsGap);
            _Capacity = new OneParam(cp._Capacity);
            _Intensity = new OneParam(cp._Intensity);
            _RelGap = new OneParam(cp._RelGap);
            _Replace = new OneParam(cp._Replace);
        }

        /// <summary>
        /// Opens, inits and closes an environment just as the other option classes do, throwing
        /// CplexException on a non-zero open status.
        /// </summary>
        private void setDefaults() {
            int status = 0; IntPtr env;
            env = ILOG.CPLEX.CplexStubs.CPXopenCPLEX(ref status);
            if (status != 0) {
                string msg = ILOG.CPLEX.CplexStubs.CPXgeterrorstring(env, status);
                throw new CplexException(status, msg);
            }
            init(env);
            IntPtr[] envs = {env};
            ILOG.CPLEX.CplexStubs.CPXcloseCPLEX(envs);
        }

        internal void init(IntPtr env) {
            _AbsGap.init(env);
            _Capacity.init(env);
            _Intensity.init(env);
            _RelGap.init(env);
            _Replace.init(env);
        }

        /// <summary>
        /// Same field order as init.
        /// </summary>
        internal void apply(IntPtr env) {
            _AbsGap.apply(env);
            _Capacity.apply(env);
            _Intensity.apply(env);
            _RelGap.apply(env);
            _Replace.apply(env);
        }

        /// <summary>
        /// Lists the five values by property, the two gaps printing as doubles and the other three
        /// as ints.
        /// </summary>
        public override string ToString() {
            string rslt = "CplexMIPSolution(" 
                + "AbsGap" + " = " + AbsGap + ", " 
                + "Capacity" + " = " + Capacity + ", " 
                + "Intensity" + " = " + Intensity + ", " 
                + "RelGap" + " = " + RelGap + ", " 
                + "Replace" + " = " + Replace
                + ")"
              ;
            return rslt;
        }

        public double AbsGap { 
            get { return (double)_AbsGap.get(); } 
            set { _AbsGap.set(value); } }
        public int Capacity { 
            get { return (int)_Capacity.get(); } 
            set { _Capacity.set(value); } }
        public int Intensity { 
            get { return (int)_Intensity.get(); } 
            set { _Intensity.set(value); } }
        public double RelGap { 
            get { return (double)_RelGap.get(); } 
            set { _RelGap.set(value); } }
        public int Replace { 
            get { return (int)_Replace.get(); } 
            set { _Replace.set(value); } }
    } // CplexMIPSolution

    /// <summary>
    /// Eleven settings, all exposed as plain ints with no enum map, so any int value reaches set
    /// unchanged.
    /// </summary>
    public class CplexMIPCut {
        private OneParam _Cliques = new OneParam(2003);
        private OneParam _Covers = new OneParam(2005);
        private OneParam _Disjunctive = new OneParam(2053);
        private OneParam _FlowCovers = new OneParam(2040);
        private OneParam _Gomory = new OneParam(2049);
        private OneParam _GUBCovers = new OneParam(2044);
        private OneParam _Implied = new OneParam(2041);
        private OneParam _MCFCut = new OneParam(2134);
        private OneParam _MIRCut = new OneParam(2052);
        private OneParam _PathCut = new OneParam(2051);
        private OneParam _ZeroHalfCut = new OneParam(2111);

        /// <summary>
        /// Only the field initializers run.
        /// </summary>
        internal CplexMIPCut() {}

        /// <summary>
        /// Null reads defaults through setDefaults; otherwise all eleven fields are cloned from the
        /// source, in declaration order.
        /// </summary>
        internal CplexMIPCut(CplexMIPCut cp) {
            if (cp == null) { setDefaults(); return; }

            _Cliques = new OneParam(cp._Cliques);
            _Covers = new OneParam(cp._Covers);
            _Disjunctive = new OneParam(cp._Disjunctive);
            _FlowCovers = new OneParam(cp._FlowCovers);
            _Gomory = new OneParam(cp._Gomory);
            _GUBCovers = new OneParam(cp._GUBCovers);
            _Implied = new OneParam(cp._Implied);
            _MCFCut = new OneParam(cp._MCFCut);
            _MIRCut = new OneParam(cp._MIRCut);
            _PathCut = new OneParam(cp._PathCut);
            _ZeroHalfCut = new OneParam(cp._ZeroHalfCut);
        }

        /// <summary>
        /// Same temporary-environment sequence as the other classes; the handle is closed only
        /// after init has visited all eleven fields.
        /// </summary>
        private void setDefaults() {
            int status = 0; IntPtr env;
            env = ILOG.CPLEX.CplexStubs.CPXopenCPLEX(ref status);
            if (status != 0) {
                string msg = ILOG.CPLEX.CplexStubs.CPXgeterrorstring(env, status);
                throw new CplexException(status, msg);
            }
            init(env);
            IntPtr[] envs = {env};
            ILOG.CPLEX.CplexStubs.CPXcloseCPLEX(envs);
        }

        /// <summary>
        /// Visits the eleven fields in declaration order.
        /// </summary>
        internal void init(IntPtr env) {
            _Cliques.init(env);
            _Covers.init(env);
            _Disjunctive.init(env);
            _FlowCovers.init(env);
            _Gomory.init(env);
            _GUBCovers.init(env);
            _Implied.init(env);
            _MCFCut.init(env);
            _MIRCut.init(env);
            _PathCut.init(env);
            _ZeroHalfCut.init(env);
        }

        /// <summary>
        /// Must name the same eleven fields as init, or a setting is read at defaults but never
        /// given the environment.
        /// </summary>
        internal void apply(IntPtr env) {
            _Cliques.apply(env);
            _Covers.apply(env);
            _Disjunctive.apply(env);
            _FlowCovers.apply(env);
            _Gomory.apply(env);
            _GUBCovers.apply(env);
            _Implied.apply(env);
            _MCFCut.apply(env);
            _MIRCut.apply(env);
            _PathCut.apply(env);
            _ZeroHalfCut.apply(env);
        }

        /// <summary>
        /// Prints all eleven values as ints, in declaration order.
        /// </summary>
        public override string ToString() {
            string rslt = "CplexMIPCut(" 
                + "Cliques" + " = " + Cliques + ", " 
                + "Covers" + " = " + Covers + ", " 
                + "Disjunctive" + " = " + Disjunctive + ", " 
                + "FlowCovers" + " = " + FlowCovers + ", " 
                + "Gomory" + " = " + Gomory + ", " 
                + "GUBCovers" + " = " + GUBCovers + ", " 
                + "Implied" + " = " + Implied + ", " 
                + "MCFCut" + " = " + MCFCut + ", " 
                + "MIRCut" + " = " + MIRCut + ", " 
                + "PathCut" + " = " + PathCut + ", " 
                + "ZeroHalfCut" + " = " + ZeroHalfCut
                + ")"
              ;
            return rslt;
        }

        /// <summary>
        /// No validation in any of these eleven properties: each casts what get returns to int and
        /// passes the value to set as given.
        /// </summary>
        public int Cliques { 
            get { return (int)_Cliques.get(); } 
            set { _Cliques.set(value); } }
        public int Covers { 
            get { return (int)_Covers.get(); } 
            set { _Covers.set(value); } }
        public int Disjunctive { 
            get { return (int)_Disjunctive.get(); } 
            set { _Disjunctive.set(value); } }
        public int FlowCovers { 
            get { return (int)_FlowCovers.get(); } 
            set { _FlowCovers.set(value); } }
        public int Gomory { 
            get { return (int)_Gomory.get(); } 
            set { _Gomory.set(value); } }
        public int GUBCovers { 
            get { return (int)_GUBCovers.get(); } 
            set { _GUBCovers.set(value); } }
        public int Implied { 
            get { return (int)_Implied.get(); } 
            set { _Implied.set(value); } }
        public int MCFCut { 
            get { return (int)_MCFCut.get(); } 
            set { _MCFCut.set(value); } }
        public int MIRCut { 
            get { return (int)_MIRCut.get(); } 
            set { _MIRCut.set(value); } }
        public int PathCut { 
            get { return (int)_PathCut.get(); } 
            set { _PathCut.set(value); } }
        public int ZeroHalfCut { 
            get { return (int)_ZeroHalfCut.get(); } 
            set { _ZeroHalfCut.set(value); } }
    } // CplexMIPCut

    /// <summary>
    /// Seven double settings. Its fields are declared after the properties, which changes nothing,
    /// because initializers still run before the constructor body, so the copy constructor and
    /// setDefaults see built fields.
    /// </summary>
    public class CplexMIPTolerance {
        internal CplexMIPTolerance() {}

        /// <summary>
        /// Null goes to setDefaults; otherwise all seven fields are cloned from the source.
        /// </summary>
        internal CplexMIPTolerance(CplexMIPTolerance cp) {
            if (cp == null) { setDefaults(); return; }

            _AbsMIPGap = new OneParam(cp._AbsMIPGap);
            _Integrality = new OneParam(cp._Integrality);
            _LowerCutoff = new OneParam(cp._LowerCutoff);
            _MIPGap = new OneParam(cp._MIPGap);
            _ObjDifference = new OneParam(cp._ObjDifference);
            _RelObjDifference = new OneParam(cp._RelObjDifference);
            _UpperCutoff = new OneParam(cp._UpperCutoff);
        }

        /// <summary>
        /// Same open, init and close sequence as the other option classes, throwing CplexException
        /// on a non-zero open status.
        /// </summary>
        private void setDefaults() {
            int status = 0; IntPtr env;
            env = ILOG.CPLEX.CplexStubs.CPXopenCPLEX(ref status);
            if (status != 0) {
                string msg = ILOG.CPLEX.CplexStubs.CPXgeterrorstring(env, status);
                throw new CplexException(status, msg);
            }
            init(env);
            IntPtr[] envs = {env};
            ILOG.CPLEX.CplexStubs.CPXcloseCPLEX(envs);
        }

        internal void init(IntPtr env) {
            _AbsMIPGap.init(env);
            _Integrality.init(env);
            _LowerCutoff.init(env);
            _MIPGap.init(env);
            _ObjDifference.init(env);
            _RelObjDifference.init(env);
            _UpperCutoff.init(env);
        }

        /// <summary>
        /// Same seven fields and order as init.
        /// </summary>
        internal void apply(IntPtr env) {
            _AbsMIPGap.apply(env);
            _Integrality.apply(env);
            _LowerCutoff.apply(env);
            _MIPGap.apply(env);
            _ObjDifference.apply(env);
            _RelObjDifference.apply(env);
            _UpperCutoff.apply(env);
        }

        /// <summary>
        /// All seven values are doubles and print in the current culture's number format.
        /// </summary>
        public override string ToString() {
            string rslt = "CplexMIPTolerance(" 
                + "AbsMIPGap" + " = " + AbsMIPGap + ", " 
                + "Integrality" + " = " + Integrality + ", " 
                + "LowerCutoff" + " = " + LowerCutoff + ", " 
                + "MIPGap" + " = " + MIPGap + ", " 
                + "ObjDifference" + " = " + ObjDifference + ", " 
                + "RelObjDifference" + " = " + RelObjDifference + ", " 
                + "UpperCutoff" + " = " + UpperCutoff
                + ")"
              ;
            return rslt;
        }

        /// <summary>
        /// Each property casts the stored value to double on read and passes the double to set on
        /// write.
        /// </summary>
        public double AbsMIPGap { 
            get { return (double)_AbsMIPGap.get(); } 
            set { _AbsMIPGap.set(value); } }
        public double Integrality { 
            get { return (double)_Integrality.get(); } 
            set { _Integrality.set(value); } }
        public double LowerCutoff { 
            get { return (double)_LowerCutoff.get(); } 
            set { _LowerCutoff.set(value); } }
        public double MIPGap { 
            get { return (double)_MIPGap.get(); } 
            set { _MIPGap.set(value); } }
        public double ObjDifference { 
            get { return (double)_ObjDifference.get(); } 
            set { _ObjDifference.set(value); } }
        public double RelObjDifference { 
            get { return (double)_RelObjDifference.get(); } 
            set { _RelObjDifference.set(value); } }
        public double UpperCutoff { 
            get { return (double)_UpperCutoff.get(); } 
            set { _UpperCutoff.set(value); } }
        /// <summary>
        /// Ids fixed at construction; the copy constructor reads these fields from the source
        /// object.
        /// </summary>
        private OneParam _AbsMIPGap = new OneParam(2008);
        private OneParam _Integrality = new OneParam(2010);
        private OneParam _LowerCutoff = new OneParam(2006);
        private OneParam _MIPGap = new OneParam(2009);
        private OneParam _ObjDifference = new OneParam(2019);
        private OneParam _RelObjDifference = new OneParam(2022);
        private OneParam _UpperCutoff = new OneParam(2007);
    } // CplexMIPTolerance

  /// <summary>
  /// Each of these static classes holds one public static array, shared by every option object that
  /// converts through it; int2enum and enum2int receive the array alongside the value to convert.
  /// </summary>
  internal static class _BranchFirst {
      // <summary>Map for manifest constants values of type 'BranchFirst'</summary>
      public static int[] map = { -1, 0, 1 };
    } // Internal constants class: _BranchFirst
  /// <summary>
  /// Entries run 0 to 3 with no -1, unlike the three-entry maps around it.
  /// </summary>
  internal static class _NodeSelection {
      // <summary>Map for manifest constants values of type 'NodeSelection'</summary>
      public static int[] map = { 0, 1, 2, 3 };
    } // Internal constants class: _NodeSelection
  /// <summary>
  /// Six entries, from -1 to 4.
  /// </summary>
  internal static class _VariableSelection {
      // <summary>Map for manifest constants values of type 'VariableSelection'</summary>
      public static int[] map = { -1, 0, 1, 2, 3, 4 };
    } // Internal constants class: _VariableSelection
  /// <summary>
  /// Eight entries, from -1 to 6.
  /// </summary>
  internal static class _AlgorithmKind {
      // <summary>Map for manifest constants values of type 'AlgorithmKind'</summary>
      public static int[] map = { -1, 0, 1, 2, 3, 4, 5, 6 };
    } // Internal constants class: _AlgorithmKind
  /// <summary>
  /// Shared by BoundStrength and Relax in CplexPresolve, so a change here affects both properties.
  /// </summary>
  internal static class _AutoOffOn {
      // <summary>Map for manifest constants values of type 'AutoOffOn'</summary>
      public static int[] map = { -1, 0, 1 };
    } // Internal constants class: _AutoOffOn
  /// <summary>
  /// Read by Dual; it has the same entries as _AutoOffOn.map but is a separate array.
  /// </summary>
  internal static class _PresolveDual {
      // <summary>Map for manifest constants values of type 'PresolveDual'</summary>
      public static int[] map = { -1, 0, 1 };
    } // Internal constants class: _PresolveDual
  /// <summary>
  /// Read by Linear; just 0 and 1.
  /// </summary>
  internal static class _OffOn {
      // <summary>Map for manifest constants values of type 'OffOn'</summary>
      public static int[] map = { 0, 1 };
    } // Internal constants class: _OffOn
  /// <summary>
  /// Read by Reduce; it is the one map whose entries descend, while every other map ascends.
  /// </summary>
  internal static class _Reduction {
      // <summary>Map for manifest constants values of type 'Reduction'</summary>
      public static int[] map = { 3, 2, 1, 0 };
    } // Internal constants class: _Reduction
} // namespace SolverFoundation.Plugin.Cplex
