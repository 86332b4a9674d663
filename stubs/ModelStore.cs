// Stand-in for the engine behind both CPLEX APIs (Concert and the callable library): one model
// store (columns with bounds and type, linear and quadratic rows, SOS sets, one objective) and one
// solve routine that hands the store to OR-Tools as an MPModelProto, solved by GLOP for an LP and
// by SCIP when there are integer columns, quadratic rows or SOS sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Google.OrTools.ModelBuilder;
using Google.Protobuf;
using ILOG.Concert;
using OperationsResearch;

namespace Stubs
{
    public enum Outcome { Optimal, Feasible, Infeasible, Unbounded, InfeasibleOrUnbounded, Unknown }

    /// <summary>What one solve leaves: status, column values, row duals, objective and bound.</summary>
    public class Solution
    {
        public Outcome Status = Outcome.Unknown;
        public Dictionary<NumVar, double> X = new Dictionary<NumVar, double>();
        public double[] Duals = new double[0];
        public double Obj, Bound;

        public bool HasSolution { get { return Status == Outcome.Optimal || Status == Outcome.Feasible; } }
    }

    public class ModelStore
    {
        public const double Infinity = 1e20;

        public readonly List<NumVar> Cols = new List<NumVar>();
        public readonly List<Row> Rows = new List<Row>();
        public readonly List<QRow> QRows = new List<QRow>();
        public readonly List<SosSet> Sos = new List<SosSet>();
        public Objective Obj;
        /// <summary>Extra text for the solver (the simplex choice of the callable library).</summary>
        public string SolverParameters = "";
        public readonly Dictionary<NumVar, double> Hint = new Dictionary<NumVar, double>();
        public double TimeLimit = 1e75;

        public void Clear()
        {
            Cols.Clear();
            Rows.Clear();
            QRows.Clear();
            Sos.Clear();
            Obj = null;
            Hint.Clear();
        }

        /// <summary>A bound of magnitude 1e20 or more is infinite.</summary>
        public static double Bound(double b)
        {
            if (b >= Infinity) return double.PositiveInfinity;
            if (b <= -Infinity) return double.NegativeInfinity;
            return b;
        }

        /// <summary>The store as an OR-Tools model proto; columns referenced but not yet stored are added.</summary>
        public MPModelProto ToProto(bool relax)
        {
            Dictionary<NumVar, int> index = new Dictionary<NumVar, int>();
            foreach (NumVar v in Cols) index[v] = index.Count;
            IEnumerable<NumVar> used = Rows.SelectMany(r => r.Expr.Vars);
            if (Obj != null) used = used.Concat(Obj.Expr.Vars);
            foreach (NumVar v in used.ToList())
                if (!index.ContainsKey(v)) { index[v] = index.Count; Cols.Add(v); }

            MPModelProto p = new MPModelProto { Maximize = Obj != null && Obj.Maximize };
            foreach (NumVar v in Cols)
                p.Variable.Add(new MPVariableProto { LowerBound = Bound(v.LB), UpperBound = Bound(v.UB), IsInteger = v.Integer && !relax, Name = v.Name ?? "" });
            if (Obj != null)
            {
                for (int k = 0; k < Obj.Expr.Vars.Count; k++)
                    p.Variable[index[Obj.Expr.Vars[k]]].ObjectiveCoefficient += Obj.Expr.Coefs[k];
                p.ObjectiveOffset = Obj.Expr.Constant;
            }
            foreach (Row r in Rows)
            {
                MPConstraintProto c = new MPConstraintProto { LowerBound = Bound(r.Lo), UpperBound = Bound(r.Hi) };
                for (int k = 0; k < r.Expr.Vars.Count; k++) { c.VarIndex.Add(index[r.Expr.Vars[k]]); c.Coefficient.Add(r.Expr.Coefs[k]); }
                p.Constraint.Add(c);
            }
            foreach (QRow r in QRows)
            {
                MPQuadraticConstraint q = new MPQuadraticConstraint { LowerBound = Bound(r.Lo), UpperBound = Bound(r.Hi) };
                for (int k = 0; k < r.Expr.Vars.Count; k++) { q.VarIndex.Add(index[r.Expr.Vars[k]]); q.Coefficient.Add(r.Expr.Coefs[k]); }
                for (int k = 0; k < r.QCoefs.Count; k++) { q.Qvar1Index.Add(index[r.Q1[k]]); q.Qvar2Index.Add(index[r.Q2[k]]); q.Qcoefficient.Add(r.QCoefs[k]); }
                p.GeneralConstraint.Add(new MPGeneralConstraintProto { QuadraticConstraint = q });
            }
            foreach (SosSet set in Sos)
            {
                MPSosConstraint c = new MPSosConstraint { Type = set.Type2 ? MPSosConstraint.Types.Type.Sos2 : MPSosConstraint.Types.Type.Sos1Default };
                for (int k = 0; k < set.Members.Vars.Count; k++) { c.VarIndex.Add(index[set.Members.Vars[k]]); c.Weight.Add(set.Members.Coefs[k]); }
                p.GeneralConstraint.Add(new MPGeneralConstraintProto { SosConstraint = c });
            }
            if (Hint.Count > 0 && !relax)
            {
                p.SolutionHint = new PartialVariableAssignment();
                foreach (KeyValuePair<NumVar, double> h in Hint)
                    if (index.ContainsKey(h.Key)) { p.SolutionHint.VarIndex.Add(index[h.Key]); p.SolutionHint.VarValue.Add(h.Value); }
            }
            return p;
        }

        /// <summary>
        /// The conflict of an infeasible model, found by a deletion filter: the candidate groups (rows
        /// and column bounds) are tried lowest preference first; a group whose removal leaves the
        /// model infeasible stays removed and is excluded, the rest are members. A group of bounds
        /// that are already infinite is excluded without a solve. Everything else stays in the
        /// model, and all is put back at the end. Returns null when the model is feasible.
        /// </summary>
        public bool[] RefineConflict(IList<IConstraint[]> groups, double[] prefs)
        {
            if (Solve().HasSolution) return null;
            bool[] member = new bool[groups.Count];
            List<Action> undo = new List<Action>();
            foreach (int g in Enumerable.Range(0, groups.Count).OrderBy(i => prefs[i]))
            {
                if (groups[g].All(IsInfiniteBound)) continue;
                int mark = undo.Count;
                foreach (IConstraint c in groups[g]) undo.Add(Drop(c));
                if (!Solve().HasSolution) continue;
                for (int k = undo.Count - 1; k >= mark; k--) undo[k]();
                undo.RemoveRange(mark, undo.Count - mark);
                member[g] = true;
            }
            for (int k = undo.Count - 1; k >= 0; k--) undo[k]();
            return member;
        }

        private static bool IsInfiniteBound(IConstraint c)
        {
            BoundConstraint b = c as BoundConstraint;
            return b != null && double.IsInfinity(Bound(b.Upper ? b.Var.UB : -b.Var.LB));
        }

        /// <summary>Takes a row or bound out of the model; the action puts it back.</summary>
        private Action Drop(IConstraint c)
        {
            BoundConstraint b = c as BoundConstraint;
            if (b != null && b.Upper) { double ub = b.Var.UB; b.Var.UB = double.PositiveInfinity; return () => b.Var.UB = ub; }
            if (b != null) { double lb = b.Var.LB; b.Var.LB = double.NegativeInfinity; return () => b.Var.LB = lb; }
            if (c is SosSet) return Remove(Sos, (SosSet)c);
            if (c is QRow) return Remove(QRows, (QRow)c);
            return Remove(Rows, (Row)c);
        }

        private static Action Remove<T>(List<T> list, T item)
        {
            int at = list.IndexOf(item);
            if (at < 0) return () => { };
            list.RemoveAt(at);
            return () => list.Insert(at, item);
        }

        /// <summary>The one solve routine: GLOP for an LP, SCIP for a MIP (or when the proto needs it).</summary>
        public Solution Solve(bool relax = false)
        {
            MPModelProto p = ToProto(relax);
            bool scip = p.Variable.Any(v => v.IsInteger) || p.GeneralConstraint.Count > 0;
            Model model;
            Solver solver = Run(p, scip, out model);
            Solution s = new Solution();
            switch (solver.Solve(model))
            {
                case SolveStatus.OPTIMAL: s.Status = Outcome.Optimal; break;
                case SolveStatus.FEASIBLE: s.Status = Outcome.Feasible; break;
                case SolveStatus.INFEASIBLE: s.Status = Outcome.Infeasible; break;
                case SolveStatus.UNBOUNDED: s.Status = Outcome.Unbounded; break;
                default: s.Status = solver.HasSolution() ? Outcome.Feasible : Outcome.Unknown; break;
            }
            if (s.Status == Outcome.Infeasible && p.Variable.Any(v => v.ObjectiveCoefficient != 0))
            {
                // GLOP's presolve reports an unbounded LP as infeasible: a model that is feasible
                // without its objective is unbounded.
                foreach (MPVariableProto v in p.Variable) v.ObjectiveCoefficient = 0;
                Model plain;
                Solver check = Run(p, scip, out plain);
                check.Solve(plain);
                if (check.HasSolution()) s.Status = Outcome.Unbounded;
            }
            if (s.HasSolution)
            {
                for (int j = 0; j < Cols.Count; j++) s.X[Cols[j]] = solver.Value(model.VarFromIndex(j));
                s.Obj = solver.ObjectiveValue;
                s.Bound = scip ? solver.BestObjectiveBound : s.Obj;
                if (!scip)
                {
                    s.Duals = new double[Rows.Count];
                    for (int i = 0; i < Rows.Count; i++) s.Duals[i] = solver.DualValue(model.ConstraintFromIndex(i));
                }
            }
            return s;
        }

        /// <summary>Loads the proto into an OR-Tools model and sets up its solver.</summary>
        private Solver Run(MPModelProto p, bool scip, out Model model)
        {
            string file = Path.GetTempFileName();
            model = new Model();
            try
            {
                File.WriteAllBytes(file, p.ToByteArray());
                model.Helper.ReadModelFromProtoFile(file);
            }
            finally { File.Delete(file); }
            Solver solver = new Solver(scip ? "scip" : "glop");
            if (TimeLimit < 1e20) solver.SetTimeLimitInSeconds(TimeLimit);
            if (!scip && SolverParameters != "") solver.SetSolverSpecificParameters(SolverParameters);
            return solver;
        }
    }
}
