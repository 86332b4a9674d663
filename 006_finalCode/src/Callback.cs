/*
 * Checks integral relaxation values of csm.y inside CPLEX's cut loop, and adds cuts to the master
 * model whenever the SolveModel subproblem for that point is infeasible. Main returns on
 * fractional or feasible points. Otherwise it adds a conflict cut after csm.RefConflict, a round
 * of dual cuts from FindDualCuts, or both, depending on csm.RefConflictUsed and csm.DualModelUsed.
 * The Find*Solution methods repair or round 0/1 vectors and prune entries while the subproblem
 * stays feasible. They write any improvement to csm.sy and its count to csm.fs. All of them share
 * the callback's work arrays, and callers remove csm.ueqn and csm.obj2 from csm.dual after each
 * dual round.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using ILOG.Concert;
using ILOG.CPLEX;

namespace finalCode
{
    public class Callback
    {
        internal class MipCutCallback : Cplex.CutCallback
        {
            public SolveModel csm;
            /// <summary>
            /// cy holds the values read in Main and dy the working vector that FindFeasSolution
            /// repairs. ey is the rounded or pruned vector in the other Find methods, and ty and ny
            /// are the copy passed to and the result taken from the heuristic calls.
            /// </summary>
            public double[] cy;
            public double[] dy;
            public double[] ex;
            public double[] ty;
            public double[] ny;
            public double[] ey;
            /// <summary>
            /// co holds the weights passed to csm.Solvedual and cu the vector taken back from
            /// csm.vu. Both span csm.l plus the rectangle count, and FindDualCuts treats the first
            /// csm.l positions and the rectangle positions separately.
            /// </summary>
            public double[] co;
            public double[] cu;
            public double[] ccu;
            /// <summary>
            /// Starting candidate for the largest-indexofrect search in FindFeasSolution, set once
            /// from csm.rs.FindMin().
            /// </summary>
            public int maxind;
            /// <summary>
            /// Number of entries at 1 in the current candidate vector, compared with csm.fs to
            /// decide whether the candidate replaces csm.sy.
            /// </summary>
            public double cfs;
            /// <summary>
            /// Position in csm.rands for the next FindFractSolution call; it only increases, so
            /// each call reads a new threshold.
            /// </summary>
            public int rncount;
            public int rncount2;
            /// <summary>
            /// Number of entries rounded to 1 in FindFractSolution, or the sum of the y values in
            /// Main.
            /// </summary>
            public double infCount;
            public int exdc;

            /// <summary>
            /// Sizes the per-rectangle arrays to the rectangle count and the three dual arrays to
            /// csm.l plus that count, so a dual index i at or above csm.l maps to rectangle i -
            /// csm.l.
            /// </summary>
            internal MipCutCallback(SolveModel sm)
            {
                csm = sm;
                cy = new double[csm.rs.ListOfRectangles().Count];
                dy = new double[csm.rs.ListOfRectangles().Count];
                ty = new double[csm.rs.ListOfRectangles().Count];
                ny = new double[csm.rs.ListOfRectangles().Count];
                ex = new double[csm.rs.ListOfRectangles().Count];
                ey = new double[csm.rs.ListOfRectangles().Count];
                cu = new double[csm.l + csm.rs.ListOfRectangles().Count];
                ccu = new double[csm.l + csm.rs.ListOfRectangles().Count];
                co = new double[csm.l + csm.rs.ListOfRectangles().Count];
                maxind = csm.rs.FindMin();
            }

            /// <summary>
            /// Builds the sum of y[j] &gt;= 1 over rectangles j whose conflict entry at csm.l + j
            /// is Member and whose ty value is at most 0.1. The next solution must then switch on
            /// at least one conflict rectangle that is off now. For example, members at j = 2 (ty
            /// 0) and j = 5 (ty 1) give y[2] &gt;= 1. It reads csm.conflict, so every caller runs
            /// csm.RefConflict() first, and each cut is counted in csm.rcnum.
            /// </summary>
            public IConstraint MakeConflictCut(IModeler m, double[] ty)
            {
                ILinearNumExpr lt = m.LinearNumExpr();
                for (int i = csm.l; i < csm.l + csm.rs.ListOfRectangles().Count; i++)
                {
                    if (csm.conflict[i] == Cplex.ConflictStatus.Member && ty[i - csm.l] <= 0.1)
                    {
                        lt.AddTerm(1.0, csm.y[i - csm.l]);
                    }
                }
                IConstraint rc = m.Ge(lt, 1.0);
                lt.Clear();
                csm.rcnum++;
                return rc;
            }

            /// <summary>
            /// Same shape as MakeConflictCut, but it takes the rectangles whose fu entry at csm.l +
            /// j differs from zero by more than 1e-6 and whose ty value is at most 0.1. For
            /// example, fu[csm.l + 3] = -0.4 with ty[3] = 0 puts y[3] in the cut, which is counted
            /// in csm.dcnum.
            /// </summary>
            public IConstraint MakeCut(IModeler m, double[] ty, double[] fu)
            {
                ILinearNumExpr lt = m.LinearNumExpr();
                for (int z = csm.l; z < csm.l + csm.rs.ListOfRectangles().Count;z++)
                {
                    if(fu[z] > 0.000001 || fu[z] < -0.000001)
                    {
                        if (ty[z - csm.l] <= 0.1)
                        {
                            lt.AddTerm(1.0, csm.y[z - csm.l]);
                        }
                    }
                }
                IConstraint c = m.Ge(lt, 1.0);
                lt.Clear();
                csm.dcnum++;
                return c;
            }

            //For fractional solutions//
            public void FindFractSolution(IModeler md)
            {
                // Rounds cy[i] to 1 when it reaches half of csm.rands[rncount] and to 0 otherwise.
                // With a draw of 0.6, 0.3 rounds to 1 and 0.29 to 0.
                infCount = 0;
                for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                {
                    if (cy[i] >= csm.rands[rncount] / 2)
                    {
                        ey[i] = 1;
                        infCount += 1;
                    }
                    else if (cy[i] < csm.rands[rncount] / 2)
                    {
                        ey[i] = 0;
                    }
                }
                rncount++;

                csm.Solvesubproblem(ey);

                //If feasible solution...
                if (csm.subproblem.IsPrimalFeasible())
                {
                    // When the rounded vector is feasible, the support of x above 0.01 becomes the
                    // candidate, and it replaces csm.sy only if its count is strictly below
                    // csm.fs.
                    ex = csm.subproblem.GetValues(csm.x);
                    cfs = 0;
                    for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                    {
                        if (ex[i] > 0.01)
                        {
                            ey[i] = 1;
                            cfs += 1;
                        }
                        else
                        {
                            ey[i] = 0;
                        }
                    }
                    if (cfs < csm.fs)
                    {
                        for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                            csm.sy[i] = ey[i];
                        csm.fs = cfs;
                    }
                }
                //If infeasible solution, but close to a feasible solution...
                else
                {
                    // A conflict cut is added only if the infeasible vector already holds more
                    // than 90% of csm.fs ones; 10 ones against csm.fs = 11 passes, since 10 > 9.9.
                    if (infCount > 0.9 * csm.fs)
                    {
                        csm.RefConflict();
                        Add(MakeConflictCut(md, ey));
                        csm.frconfcuts++;
                    }
                    // ToArray hands each heuristic a fresh copy, so nothing it does to its
                    // argument reaches ey. HeuristicSoln also runs, on a new copy, when csm.HObjV
                    // after GreedyHeuristic is at most csm.fs.
                    ty = ey.ToArray();
                    ny = csm.GreedyHeuristic(ty);
                    if (csm.HObjV <= csm.fs)
                    {
                        ty = ey.ToArray();
                        ny = csm.HeuristicSoln(ty);
                    }
                    if (csm.HObjV < csm.fs)
                    {
                        for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                        {
                            ey[i] = ny[i];
                        }
                        // Pruning tries each 1 at 0 from left to right. The entry stays at 0 if
                        // the subproblem is still feasible, which lowers csm.HObjV by one;
                        // otherwise it is restored, so which entries survive depends on their
                        // order.
                        for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                        {
                            if (ey[i] >= 0.99)
                            {
                                ey[i] = 0;
                                csm.Solvesubproblem(ey);
                                if (csm.subproblem.IsPrimalFeasible())
                                {
                                    csm.HObjV--;
                                }
                                else
                                {
                                    // The conflict cut is built while entry i is still 0, so that
                                    // rectangle can appear in it before it is set back to 1.
                                    if (csm.GHUsed)
                                    {
                                        csm.RefConflict();
                                        Add(MakeConflictCut(md, ey));
                                    }
                                    ey[i] = 1;
                                }
                            }
                        }
                        for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                        {
                            csm.sy[i] = ey[i];
                        }
                        csm.fs = csm.HObjV;
                    }
                }
            }

            //For infeasible solutions//
            public void FindFeasSolution(IModeler md)
            {
                // fu stays true while dy still needs repair. A heuristic count strictly below
                // csm.fs replaces dy and clears fu, which skips both repair loops.
                bool fu = true;
                ty = dy.ToArray();
                ny = csm.GreedyHeuristic(ty);
                if (csm.HObjV <= csm.fs)
                {
                    ty = dy.ToArray();
                    ny = csm.HeuristicSoln(ty);
                }
                if (csm.HObjV < csm.fs)
                {
                    for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                    { 
                        dy[i] = ny[i];
                    }
                    fu = false;
                }

                //Refined Conflict cuts are used.//
                if (csm.RefConflictUsed)
                {
                    // Each pass switches on one rectangle: among conflict members still at 0, it
                    // takes the one with the largest indexofrect, and later positions win ties
                    // because of >=. The search starts from maxind, so maxind is set when nothing
                    // beats it. For example, members at 1, 3 and 6 with indexofrect 4, 9 and 9
                    // give position 6, if maxind's value is at most 9.
                    int increm = 0;
                    while (fu)
                    {
                        increm++;
                        int maxinx = maxind;
                        for (int i = csm.l; i < csm.l + csm.rs.ListOfRectangles().Count; i++)
                        {
                            if (csm.conflict[i] == Cplex.ConflictStatus.Member && dy[i - csm.l] < 0.1)
                            {  
                                if (csm.rs.ListOfRectangles()[i - csm.l].indexofrect >= csm.rs.ListOfRectangles()[maxinx].indexofrect)
                                {
                                    maxinx = i - csm.l;
                                }
                            }
                        }
                        dy[maxinx] = 1;
                        csm.Solvesubproblem(dy);
                        // Each infeasible step adds a conflict cut. On passes 5, 12, 20, 30, 45
                        // and 60, while csm.exdc is at most 20, a full FindDualCuts round also
                        // runs, followed by the same removal and bound reset that Main performs.
                        if (!csm.subproblem.IsPrimalFeasible())
                        {
                            csm.RefConflict();
                            Add(MakeConflictCut(md, dy));
                            if (csm.exdc <= 20 && (increm == 5 || increm == 12 || increm == 20 || increm == 30 || increm == 45 || increm == 60))
                            {
                                csm.exdc++;
                                csm.SetNormalization(dy);
                                FindDualCuts(md, dy);
                                csm.dual.Remove(csm.ueqn);
                                csm.dual.Remove(csm.obj2);
                                csm.ReSetdualBounds();
                            }
                        }
                        else
                        {
                            fu = false;
                        }
                    }
                }

                //Dual cuts are used//
                else if(csm.DualModelUsed)
                {
                    // Dual route: one dual solve with all weights at zero supplies cu, and its
                    // nonzero rectangle entries restrict which rectangle the largest-indexofrect
                    // rule may switch on.
                    for (int i = 0; i < csm.l + csm.rs.ListOfRectangles().Count; i++)
                        co[i] = 0;
                    csm.SetNormalization(dy);
                    csm.Solvedual(dy, co);
                    cu = csm.vu;
                    csm.dual.Remove(csm.ueqn);
                    csm.dual.Remove(csm.obj2);
                    while (fu)
                    {
                        int maxinx = maxind;
                        for (int i = csm.l; i < csm.l + csm.rs.ListOfRectangles().Count; i++)
                        {
                            if (cu[i] > 0.000001 || cu[i] < -0.000001)
                            {
                                if (dy[i - csm.l] < 0.1)
                                {
                                    if (csm.rs.ListOfRectangles()[i - csm.l].indexofrect >= csm.rs.ListOfRectangles()[maxinx].indexofrect)
                                    {
                                        maxinx = i - csm.l;
                                    }
                                }
                            }
                        }
                        dy[maxinx] = 1;
                        csm.Solvesubproblem(dy);
                        // While the subproblem is still infeasible, the dual is solved again at
                        // the new dy. Its nonzero entries become a MakeCut cut, and cu is
                        // refreshed so the next pick follows the new dual vector.
                        if (!csm.subproblem.IsPrimalFeasible())
                        {
                            csm.SetNormalization(dy);
                            csm.Solvedual(dy, co);
                            cu = csm.vu;
                            Add(MakeCut(md, dy, cu));
                            csm.dual.Remove(csm.ueqn);
                            csm.dual.Remove(csm.obj2);
                        }
                        else
                        {
                            fu = false;
                        }
                    }
                }

                // Whichever route ran, dy is solved again and replaced by the support of x above
                // 0.01. Only a count below csm.fs then goes through the drop-one-at-a-time pruning
                // and is stored.
                csm.Solvesubproblem(dy);
                ex = csm.subproblem.GetValues(csm.x);
                cfs = 0;
                for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                {
                    if (ex[i] > 0.01)
                    {
                        dy[i] = 1;
                        cfs += 1;
                    }
                    else
                    {
                        dy[i] = 0;
                    }
                }
                if (cfs < csm.fs)
                {
                        for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                        {
                            if (dy[i] >= 0.99)
                            {
                                dy[i] = 0;
                                csm.Solvesubproblem(dy);
                                if (csm.subproblem.IsPrimalFeasible())
                                {
                                    cfs--;
                                }
                                else
                                {
                                    if (csm.GHUsed)
                                    {
                                        csm.RefConflict();
                                        Add(MakeConflictCut(md, dy));
                                    }
                                    dy[i] = 1;
                                }
                            }
                        }
                        for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                        {
                            csm.sy[i] = dy[i];
                        }
                        csm.fs = cfs;
                }
            }

            //Finds feasible solutions if refconflict and dualmodel are false//
            public void FindFeasSolution2(IModeler md)
            {
                // Only a heuristic count strictly below csm.fs leads further. The subproblem
                // solved on ny then sets the support written to dy, which is pruned and stored as
                // in FindFeasSolution.
                ty = dy.ToArray();
                ny = csm.GreedyHeuristic(ty);
                if (csm.HObjV <= csm.fs)
                {
                    ty = dy.ToArray();
                    ny = csm.HeuristicSoln(ty);
                }
                if (csm.HObjV < csm.fs)
                {
                    csm.Solvesubproblem(ny);
                    ex = csm.subproblem.GetValues(csm.x);
                    cfs = 0;
                    for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                    {
                        if (ex[i] > 0.01)
                        {
                            dy[i] = 1;
                            cfs += 1;
                        }
                        else
                        {
                            dy[i] = 0;
                        }
                    }
                    if (cfs < csm.fs)
                    {
                            for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                            {
                                if (dy[i] >= 0.99)
                                {
                                    dy[i] = 0;
                                    csm.Solvesubproblem(dy);
                                    if (csm.subproblem.IsPrimalFeasible())
                                    {
                                        cfs = cfs - 1;
                                    }
                                    else
                                    {
                                        if (csm.GHUsed)
                                        {
                                            csm.RefConflict();
                                            Add(MakeConflictCut(md, dy));
                                        }
                                        dy[i] = 1;
                                    }
                                }
                            }
                            for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                            {
                                csm.sy[i] = dy[i];
                            }
                            csm.fs = cfs;
                    }
                }
            }

            //Finds solutions better than the incumbent solution//
            public void FindBetterFeasSolution(IModeler md)
            {
                // Reads x from whatever vector the subproblem last solved. The threshold of 0.0001
                // is tighter than the 0.01 the other methods use.
                cfs = 0;
                ex = csm.subproblem.GetValues(csm.x);
                for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                {
                    if (ex[i] > 0.0001)
                    {
                        ey[i] = 1;
                        cfs += 1;
                    }
                    else
                    {
                        ey[i] = 0;
                    }
                }

                // Unlike the other methods, a count equal to csm.fs also proceeds, so a tie with
                // the incumbent can still be pruned below it.
                if (cfs <= csm.fs)
                {
                        for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                        {
                            if (ey[i] == 1)
                            {
                                ey[i] = 0;
                                csm.Solvesubproblem(ey);
                                if (csm.subproblem.IsPrimalFeasible())
                                {
                                    cfs--;
                                }
                                else
                                {
                                    if (csm.GHUsed)
                                    {
                                        csm.RefConflict();
                                        Add(MakeConflictCut(md, ey));
                                    }
                                    ey[i] = 1;
                                }
                            }
                        }
                        for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                        {
                            csm.sy[i] = ey[i];
                        }
                        csm.fs = cfs;
                }
            }

            /// <summary>
            /// Adds dual cuts for dcy in three phases, each starting from zero weights in co. Phase
            /// one raises the weights of the first csm.l positions where cu is nonzero, phase two
            /// raises one rectangle position per pass, and phase three raises every nonzero
            /// rectangle position. Each raise maps w to 1 + 3w, so repeated raises give 0, 1, 4,
            /// 13, 40. After every optimal dual solve a MakeCut cut over csm.vu goes to csm.master.
            /// A dual status other than Optimal is the only exit from each phase.
            /// </summary>
            public void FindDualCuts(IModeler md,double[] dcy)
            {
                for (int i = 0; i < csm.l + csm.rs.ListOfRectangles().Count; i++)
                    co[i] = 0;

                csm.Solvedual(dcy, co);
                cu = csm.vu;
                Add(MakeCut(csm.master, dcy, cu));

                while (1 > 0)
                {
                    for (int i = 0; i < csm.l; i++)
                    {
                        if (cu[i] > 0.001 || cu[i] < -0.001)
                        {
                            co[i] = 1.0 + 3.0 * co[i];
                        }
                    }
                    csm.Solvedual(dcy, co);
                    if (csm.dual.GetStatus() != Cplex.Status.Optimal)
                    {
                        break;
                    }
                    cu = csm.vu;
                    Add(MakeCut(csm.master, dcy, cu));
                    // nc3, nc and nc2 count the cuts of the first, second and third phase.
                    csm.nc3++;
                }

                for (int i = 0; i < csm.l + csm.rs.ListOfRectangles().Count; i++)
                    co[i] = 0;

                csm.ReSetdualBounds();

                csm.Solvedual(dcy, co);
                while (1 > 0)
                {
                  for(int i = csm.l; i < csm.l + csm.rs.ListOfRectangles().Count; i++)
                    {
                        // The break raises only the first rectangle position with a nonzero entry
                        // per pass. If entries at csm.l + 2 and csm.l + 7 are nonzero, only csm.l
                        // + 2 grows.
                        if (cu[i] > 0.001 || cu[i] < -0.001)
                        {
                            co[i] = 1.0 + 3.0 * co[i];
                            break;
                        }
                    }
                  csm.Solvedual(dcy, co);
                  if (csm.dual.GetStatus() != Cplex.Status.Optimal)
                  {
                      break;
                  }
                  cu = csm.vu;
                  Add(MakeCut(csm.master, dcy, cu));
                  csm.nc++;
                }

                for (int i = 0; i < csm.l + csm.rs.ListOfRectangles().Count; i++)
                    co[i] = 0;

                csm.ReSetdualBounds();

                csm.Solvedual(dcy, co);

                while (1 > 0)
                {
                    for (int i = csm.l; i < csm.l + csm.rs.ListOfRectangles().Count; i++)
                    {
                        if (cu[i] > 0.001 || cu[i] < -0.001)
                        {
                            co[i] = 1.0 + 3.0 * co[i];
                        }
                    }
                    csm.Solvedual(dcy, co);
                    if (csm.dual.GetStatus() != Cplex.Status.Optimal)
                    {
                        break;
                    }
                    cu = csm.vu;
                    Add(MakeCut(csm.master, dcy, cu));
                    csm.nc2++;
                }
            }

            //cy = relaxed solution that is vector y
            //cu = vector u from EXP (u1, u2, u3) (optimal values)
            public override void Main()
            {
                //Gets the y values from the current relaxation.
                cy = GetValues(csm.y);

                //if fractional solution, then return//
                for (int i = 0; i < csm.rs.ListOfRectangles().Count; i++)
                {
                    // Any entry strictly between 0.0001 and 0.9999 marks the point as fractional,
                    // and the callback adds nothing for it.
                    if (cy[i] > 0.0001 && cy[i] < 0.9999)
                    {
                        return;
                    }
                }
                csm.Solvesubproblem(cy);
                if (csm.subproblem.IsPrimalFeasible())
                {
                    return;
                }

                //If subproblem is infeasible, create a cut
                if (!csm.subproblem.IsPrimalFeasible())
                {
                    // csm.ni counts the infeasible integral points. dy takes a fresh read of the y
                    // values, and infCount takes their sum.
                    csm.ni++;
                    dy = GetValues(csm.y);
                    infCount = dy.Sum();


                    //Refined Conflict cuts are used//
                    if (csm.RefConflictUsed)
                    {
                        // The two blocks are separate ifs, so with both flags set both run. The
                        // conflict cut comes first and is built from cy.
                        csm.RefConflict();
                        Add(MakeConflictCut(csm.master, cy));
                    }
                    
                    //Dual cuts are used//
                    if (csm.DualModelUsed)
                    {
                        // SetNormalization precedes FindDualCuts. Afterwards csm.ueqn and csm.obj2
                        // leave csm.dual and its bounds are reset, the same sequence
                        // FindFeasSolution uses.
                        csm.SetNormalization(cy);
                        FindDualCuts(csm.master, cy);
                        csm.dual.Remove(csm.ueqn);
                        csm.dual.Remove(csm.obj2);
                        csm.ReSetdualBounds();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds four integers. Clone copies them field by field into a new instance, and the explicit
    /// ICloneable.Clone forwards to it.
    /// </summary>
    internal class BoundingBox : System.ICloneable
    {
        public int r;
        public int l;
        public int u;
        public int d;

        #region ICloneable Members

        public BoundingBox()
        {
        }
        public BoundingBox(int r_, int l_, int u_, int d_)
        {
            r = r_;
            l = l_;
            u = u_;
            d = d_;
        }

        object System.ICloneable.Clone()
        {
            return this.Clone();
        }

        public BoundingBox Clone()
        {
            BoundingBox temp = new BoundingBox();
            temp.d = this.d;
            temp.l = this.l;
            temp.r = this.r;
            temp.u = this.u;
            return temp;
        }

        #endregion
    }
}
