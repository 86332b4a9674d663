/*
 * Decomposes a nonnegative matrix into weighted rectangles and tries to use as few rectangles as
 * possible, with several CPLEX models built over the same rectangle list. The constructor reads
 * the data and builds five models: a compact full model over z and t, a binary master over y, a
 * continuous feasibility subproblem over x, a packing model over w and a dual model over u. It
 * then either solves the full model or solves the master with cut and heuristic callbacks, each
 * given this instance. Those callbacks can reach the public fields and methods, and all of them
 * index rectangles in rs.ListOfRectangles() order and nonzero cells in row-major order. The
 * heuristics change the live matrix and rectangle list for a while and restore them from the
 * snapshots smatrix and clist. Results and timings are appended to a text file, and WriteResults
 * has to run before WriteStopWatch closes it.
 */
using System;
using System.IO;
using System.Linq;

using System.Diagnostics;

using ILOG.Concert;
using ILOG.CPLEX;



namespace finalCode
{
    /// <summary>
    /// Keeps every model, variable array and solution vector in fields, so that callback objects
    /// built with this instance can read and change them between solves.
    /// </summary>
    class SolveModel
    {
        /// <summary>
        /// Results writer opened in append mode. WriteResults and WriteStopWatch write to it, and
        /// WriteStopWatch also closes it.
        /// </summary>
        public StreamWriter sw;
        /// <summary>
        /// Cut log that is created only when the constructor's last flag is true. WriteCuts needs
        /// it.
        /// </summary>
        public StreamWriter swc;
        private StreamReader srn;
        /// <summary>
        /// Count of nonzero matrix entries, fixed at construction. It splits u, prefs and xeqn into
        /// a cell part [0, l) and a rectangle part [l, l + rectangle count).
        /// </summary>
        public int l;
        /// <summary>
        /// Running cell index shared by several builders. Each one resets it to 0 before walking
        /// the nonzero cells row by row.
        /// </summary>
        private int q;
        /// <summary>
        /// UB, LB and gap are printed by WriteResults. They come from whichever model solved last,
        /// and HeuristicSoln's call to SolvefullModel also overwrites them.
        /// </summary>
        private double UB, LB, totalBOT, card, gap;
        public ReadSubmatrix rs;
        public FindBBoxes fb;
        public greedyHeu hr;
        public daihu2 dhh;
        public ReadData redata;
        private BoundingBox box;
        /// <summary>
        /// Each formulation has its own CPLEX instance, so bounds, objectives and callbacks set on
        /// one do not touch the others.
        /// </summary>
        public ILOG.CPLEX.Cplex fullModel, master, subproblem, xModel, dual;
        public System.Diagnostics.Stopwatch stopWatch1 = new System.Diagnostics.Stopwatch();
        TimeSpan ts1 = new TimeSpan();
        public System.Diagnostics.Stopwatch stopWatch2 = new System.Diagnostics.Stopwatch();
        TimeSpan ts2 = new TimeSpan();
        public System.Diagnostics.Stopwatch stopWatch4 = new System.Diagnostics.Stopwatch();
        TimeSpan ts4 = new TimeSpan();
        public System.Diagnostics.Stopwatch stopWatch5 = new System.Diagnostics.Stopwatch();
        TimeSpan ts5 = new TimeSpan();
        /// <summary>
        /// y lives in master, x in subproblem, w in xModel, u in dual, and z and t in fullModel.
        /// Each array is only used with its own model.
        /// </summary>
        public INumVar[] t, z, x, y, w, u;
        /// <summary>
        /// Value snapshots read back from the models. vu keeps its last value whenever a dual solve
        /// is not optimal.
        /// </summary>
        public double[] vt, vz, vx, vy, wx, vu;
        /// <summary>
        /// Preference weights for RefConflict, aligned entry by entry with xeqn.
        /// </summary>
        private double[] prefs;
        /// <summary>
        /// zeqn and yeqn are sized by fb.numb, and only the first zeqnum or yeqnum slots are
        /// filled.
        /// </summary>
        public IConstraint[] zeqn, eeqn, teqn, yeqn;
        public System.Collections.Generic.List<IConstraint> aggeqn;
        public System.Collections.Generic.List<IConstraint> fmaggeqn;
        /// <summary>
        /// The first l entries of xeqn are the subproblem's coverage equalities. RefConflict fills
        /// the remaining slots with upper bounds on x.
        /// </summary>
        public IConstraint[] xeqn, weqn, eqn, ueqn;
        public ILOG.CPLEX.Cplex.ConflictStatus[] conflict;
        public IObjective obj4, obj1, obj3, obj5, obj2;
        /// <summary>
        /// Flags set by the constructor that choose the heuristic, the formulation and the optional
        /// constraint families.
        /// </summary>
        public bool Daihu2Used, GHUsed, OriginalModel, DualModelUsed, RefConflictUsed, OrModelBBox, OrModelAgg, masterBBox, masterAgg;
        private int yeqnum, zeqnum;
        public double[] sy;
        /// <summary>
        /// Rectangle count of the last solution built by GreedyHeuristic or HeuristicSoln.
        /// </summary>
        public double HObjV;
        /// <summary>
        /// Objective value reported by the starting heuristic the constructor ran, if any.
        /// </summary>
        public double fs;
        /// <summary>
        /// Copy of the matrix taken after construction. The heuristics restore the live matrix from
        /// it cell by cell.
        /// </summary>
        public double[,] smatrix;
        /// <summary>
        /// clist holds copies of the rectangle list taken at construction. llist holds copies of
        /// the reduced list taken inside GreedyHeuristic.
        /// </summary>
        private System.Collections.Generic.List<Rectangle> clist, llist;
        /// <summary>
        /// Indexed like llist. It stays null until GreedyHeuristic runs, and HeuristicSoln passes
        /// it to fullModel as a starting point.
        /// </summary>
        public double[] jy;
        /// <summary>
        /// Holds up to 100000 values read one per line in the constructor. A longer file would
        /// overflow the array.
        /// </summary>
        public double[] rands;

        public int nc;
        public int nc2;
        public int nc3;
        public int ni;
        public int rcnum;
        public int dcnum;
        public int frconfcuts;
        public int noffract;
        public int exdc;

        /// <summary>
        /// Runs the whole experiment when the object is created. Construction does not return until
        /// the chosen model has been solved and the results written.
        /// </summary>
        public SolveModel(string dataFile, bool dh2, bool ghusd, bool OrM, bool OrMBBox, bool OrMA, bool mBBx, bool mag, bool dualusd, bool refc, bool wrcuts)
        {

            // Append mode means each run adds to earlier output rather than replacing it.
            this.sw = new StreamWriter(@"C:\RunResults\\fcResults.txt", true);
            this.srn = new StreamReader(@"C:\IMRT\\RandNums2.txt");
            rands = new double[100000];
            string nums;
            int counter = 0;
            while (!srn.EndOfStream)
            {
                nums = srn.ReadLine();
                rands[counter] = Convert.ToDouble(nums);
                counter++;
            }
            srn.Close();
            // The cut log starts with the data file name so that cuts from several runs can be
            // told apart.
            if (wrcuts)
            {
                this.swc = new StreamWriter(@"C:\RunResults\\" + dataFile + "_cbcuts.txt", true);
                swc.WriteLine(dataFile);

            }

            try
            {
                sw.WriteLine(dataFile);

                // RemoveRect runs before the bounding boxes are found and before the snapshots
                // below. smatrix and clist therefore record the state after it.
                rs = new ReadSubmatrix(dataFile);
                redata = new ReadData(dataFile);
                rs.RemoveRect();

                fb = new FindBBoxes(dataFile);
                fb.FBBoxes(rs.myMatrix());

                fullModel = new ILOG.CPLEX.Cplex();
                master = new ILOG.CPLEX.Cplex();
                subproblem = new ILOG.CPLEX.Cplex();
                xModel = new ILOG.CPLEX.Cplex();
                dual = new ILOG.CPLEX.Cplex();
                // Warnings are silenced on all five models. Log output is also silenced for
                // subproblem, xModel and dual, while fullModel and master keep theirs.
                fullModel.SetWarning(null);
                master.SetWarning(null);
                subproblem.SetOut(null);
                subproblem.SetWarning(null);
                xModel.SetOut(null);
                dual.SetOut(null);
                dual.SetWarning(null);

                // Copies of the matrix and the rectangles. The heuristics change the live ones and
                // then rebuild them from these copies.
                smatrix = (double[,])rs.myMatrix().Clone();
                clist = new System.Collections.Generic.List<Rectangle>();
                for (int j = 0; j < rs.ListOfRectangles().Count; j++)
                {
                    clist.Add(rs.ListOfRectangles()[j].Clone());
                }


                // For a 2x2 matrix [[3,0],[1,2]], l is 3, and those three cells get indices 0, 1
                // and 2 in row-major order.
                l = 0;  // number of nonzero entries
                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0) l++;
                    }
                }

                // The l coverage equalities get weight 100000 and each rectangle bound gets weight
                // 1. The index ranges match xeqn exactly.
                prefs = new double[l + rs.ListOfRectangles().Count];
                for (int h = 0; h < l; h++)
                {
                    prefs[h] = 100000;
                }
                for (int i = l; i < (l + rs.ListOfRectangles().Count); i++)
                {
                    prefs[i] = 1;
                }


                // Every per-rectangle array uses the same index k as rs.ListOfRectangles(), so the
                // entries line up across models.
                y = new INumVar[rs.ListOfRectangles().Count];
                x = new INumVar[rs.ListOfRectangles().Count];
                w = new INumVar[rs.ListOfRectangles().Count];
                u = new INumVar[rs.ListOfRectangles().Count + l];

                teqn = new IConstraint[rs.ListOfRectangles().Count];

                // The bounding-box row arrays are sized by fb.numb, which caps how many covering
                // rows SetfullModel and Setmaster can store.
                zeqn = new IConstraint[fb.numb];
                eeqn = new IConstraint[l];
                yeqn = new IConstraint[fb.numb];
                xeqn = new IConstraint[l + rs.ListOfRectangles().Count];
                aggeqn = new System.Collections.Generic.List<IConstraint>();
                fmaggeqn = new System.Collections.Generic.List<IConstraint>();
                weqn = new IConstraint[l];
                eqn = new IConstraint[rs.ListOfRectangles().Count];
                // Single slot that holds the latest normalization row added by SetNormalization.
                ueqn = new IConstraint[1];

                vz = new double[rs.ListOfRectangles().Count];
                vt = new double[rs.ListOfRectangles().Count];
                vy = new double[rs.ListOfRectangles().Count];
                vx = new double[rs.ListOfRectangles().Count];
                sy = new double[rs.ListOfRectangles().Count];
                vu = new double[rs.ListOfRectangles().Count + l];


                // Binary selection variables of the master, one per rectangle.
                for (int j = 0; j < rs.ListOfRectangles().Count; ++j)
                {
                    y[j] = master.NumVar(0, 1, NumVarType.Bool);
                    y[j].Name = "y(" + j + ")";
                }
                for (int j = 0; j < rs.ListOfRectangles().Count; ++j)
                {
                    // Nonnegative weights with no upper bound at creation. Solvesubproblem later
                    // closes or opens each one.
                    x[j] = subproblem.NumVar(0, double.MaxValue, NumVarType.Float);
                    x[j].Name = "x(" + j + ")";
                }
                for (int j = 0; j < rs.ListOfRectangles().Count; ++j)
                {
                    // Packing weights capped by each rectangle's Minimum until SolvexModel reopens
                    // them.
                    w[j] = xModel.NumVar(0, (rs.ListOfRectangles()[j].Minimum()), NumVarType.Float);
                    w[j].Name = "w(" + j + ")";
                }
                for (int j = 0; j < l; ++j)
                {
                    // Cell duals are free in sign, matching the equality coverage rows of the
                    // subproblem.
                    u[j] = dual.NumVar(double.MinValue, double.MaxValue, NumVarType.Float);
                    u[j].Name = "u(" + j + ")";
                }
                for (int j = l; j < rs.ListOfRectangles().Count + l; ++j)
                {
                    // Rectangle duals are nonnegative.
                    u[j] = dual.NumVar(0, double.MaxValue, NumVarType.Float);
                    u[j].Name = "u(" + j + ")";
                }

                // The flags must be set before the Set* calls below, because SetfullModel and
                // Setmaster read them to choose their constraint families.
                Daihu2Used = dh2;
                GHUsed = ghusd;
                OriginalModel = OrM;
                OrModelBBox = OrMBBox;
                OrModelAgg = OrMA;
                masterBBox = mBBx;
                masterAgg = mag;
                DualModelUsed = dualusd;
                RefConflictUsed = refc;

                // Each builder writes only its own model. botpModel replaces the subproblem's zero
                // objective, so it has to come after Setsubproblem.
                SetfullModel();
                Setmaster(dataFile);
                Setsubproblem();
                SetxModel();
                Setdual();

                botpModel();

                // The greedy heuristic wins when both flags are set. Its vector qy becomes
                // master's starting values for y, and its value r is kept in fs.
                if (GHUsed)
                {
                    hr = new greedyHeu(dataFile);
                    fs = hr.r;
                    master.SetVectors(hr.qy, null, y, null, null, null);
                }
                else if (Daihu2Used)
                {
                    dhh = new daihu2(dataFile);
                    fs = dhh.r;
                    master.SetVectors(dhh.qy, null, y, null, null, null);
                }

                // Only one formulation is solved, with an 1800-second limit. The master path reads
                // its bounds here because Solvemaster does not read them.
                if (OriginalModel)
                {
                    fullModel.SetParam(Cplex.DoubleParam.TiLim, 1800);
                    SolvefullModel();
                }
                else
                {
                    master.SetParam(Cplex.DoubleParam.TiLim, 1800);
                    Solvemaster();
                    UB = master.GetObjValue();
                    LB = master.BestObjValue;
                    gap = master.MIPRelativeGap;
                }

                // WriteResults must come before WriteStopWatch, which closes sw.
                WriteResults();
                WriteStopWatch();
            }
            finally
            {
                sw.Close();
                if (wrcuts)
                    swc.Close();
            }
        }

        /// <summary>
        /// Formats each timer as hours, minutes, seconds and hundredths. For example, 83456 ms
        /// elapsed prints 00:01:23.45 because 456 / 10 gives 45.
        /// </summary>
        public void WriteStopWatch()
        {
            ts1 = stopWatch1.Elapsed;
            ts2 = stopWatch2.Elapsed;
            ts4 = stopWatch4.Elapsed;
            ts5 = stopWatch5.Elapsed;


            string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", (ts1.Hours), ts1.Minutes, ts1.Seconds, ts1.Milliseconds / 10);
            sw.Write("FindFractSolution: ");
            sw.WriteLine(elapsedTime);
            sw.WriteLine();

            string elapsedTime4 = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", (ts4.Hours), ts4.Minutes, ts4.Seconds, ts4.Milliseconds / 10);
            sw.Write("SolveDual: ");
            sw.WriteLine(elapsedTime4);
            sw.WriteLine();

            string elapsedTime5 = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", (ts5.Hours), ts5.Minutes, ts5.Seconds, ts5.Milliseconds / 10);
            sw.Write("FindFeasSolution: ");
            sw.WriteLine(elapsedTime5);
            sw.WriteLine();

            string elapsedTime2 = String.Format("{0:00}:{1:00}:{2:00}.{3:00}", (ts2.Hours), ts2.Minutes, ts2.Seconds, ts2.Milliseconds / 10);
            sw.Write("RefineConflict: ");
            sw.WriteLine(elapsedTime2);
            sw.WriteLine();

            // This closes sw. The constructor's sw.Close() in its finally block is then a second
            // close.
            sw.Close();
        }

        /// <summary>
        /// Reads hr or dhh only for the heuristic the constructor actually created, in the same
        /// if/else order. Counters are printed as they stand, and exdc goes only to the file.
        /// </summary>
        public void WriteResults()
        {

            if (GHUsed)
            {
                System.Console.WriteLine("GreedyHeu: {0}", hr.r);
                sw.WriteLine("GreedyHeu: {0}", hr.r);
            }
            else if (Daihu2Used)
            {
                System.Console.WriteLine("DAIHU2: {0}", dhh.r);
                sw.WriteLine("DAIHU2: {0}", dhh.r);
            }

            System.Console.WriteLine("UB: {0} ", UB);
            System.Console.WriteLine("LB: {0}", LB);
            System.Console.WriteLine("gap: {0}", gap);
            System.Console.WriteLine("frconfcuts: {0}", frconfcuts);
            System.Console.WriteLine("Number of RefConf cuts: {0}", rcnum);
            System.Console.WriteLine("Number of Dual cuts: {0}", dcnum);
            System.Console.WriteLine("infeas #: {0}", ni);

            sw.WriteLine("UB: {0} ", UB);
            sw.WriteLine("LB: {0}", LB);
            sw.WriteLine("gap: {0}", gap);
            sw.WriteLine("frconfcuts: {0}", frconfcuts);
            sw.WriteLine("Number of RefConf cuts: {0}", rcnum);
            sw.WriteLine("Number of Dual cuts: {0}", dcnum);
            sw.WriteLine("infeas #: {0}", ni);
            sw.WriteLine("exdc: {0}", exdc);
            sw.WriteLine();
        }

        /// <summary>
        /// Reads the master's current y, solves the subproblem with rectangles closed or opened
        /// from it, and sums the resulting weights. Master and subproblem must both be able to
        /// return values at that point.
        /// </summary>
        public void CalculateBOT()
        {
            totalBOT = 0;
            vy = master.GetValues(y);
            Solvesubproblem(vy);
            vx = subproblem.GetValues(x);
            totalBOT = 0;
            for (int i = 0; i < rs.ListOfRectangles().Count; i++)
            {
                totalBOT = totalBOT + vx[i];
            }
            System.Console.WriteLine("total bot: {0}", totalBOT);
            sw.WriteLine("total bot: {0}", totalBOT);

        }
        /// <summary>
        /// Counts y values above 0.0001, so a fractional 0.5 counts as one selected rectangle.
        /// </summary>
        public void CalculateCard()
        {
            card = 0;
            vy = master.GetValues(y);
            for (int i = 0; i < rs.ListOfRectangles().Count; i++)
            {
                if (vy[i] > 0.0001) card++;
            }
            System.Console.WriteLine("Cardinality: {0}", card);
            sw.WriteLine("Cardinality: {0}", card);
        }

        /// <summary>
        /// Replaces the subproblem's zero objective with minimizing the sum of x, then solves with
        /// every rectangle open by passing all ones. The results stay in locals, and the new
        /// objective remains for later subproblem solves.
        /// </summary>
        public void botpModel()
        {
            double[] wvy = new double[rs.ListOfRectangles().Count];
            double[] wvx = new double[rs.ListOfRectangles().Count];
            double totalbot;
            // obj3 has to be removed before the new objective is added, because the model keeps a
            // single objective.
            subproblem.Remove(obj3);
            ILOG.Concert.ILinearNumExpr botexpr = subproblem.LinearNumExpr();

            for (int j = 0; j < rs.ListOfRectangles().Count; j++)
            {
                botexpr.AddTerm(1, x[j]);
                wvy[j] = 1;
                wvx[j] = 0;
            }
            subproblem.AddMinimize(botexpr, "total weight");
            Solvesubproblem(wvy);
            wvx = subproblem.GetValues(x);
            totalbot = subproblem.GetObjValue();
        }

        /// <summary>
        /// Rebuilds fullModel from the current matrix and rectangle list, which lets HeuristicSoln
        /// run it on a reduced matrix. z[k] selects rectangle k and t[k] is its weight. The weights
        /// must reproduce every nonzero entry exactly, each t[k] is tied to its z[k], and the
        /// objective counts selected rectangles. OrModelBBox and OrModelAgg add optional rows on z
        /// only.
        /// </summary>
        public void SetfullModel()
        {
            // Clearing first lets repeated calls start from an empty model.
            fullModel.ClearModel();

            z = new INumVar[rs.ListOfRectangles().Count];
            t = new INumVar[rs.ListOfRectangles().Count];

            //z variable
            for (int j = 0; j < rs.ListOfRectangles().Count; ++j)
            {
                z[j] = fullModel.NumVar(0, 1, NumVarType.Bool);
                z[j].Name = "z(" + j + ")";
            }
            //t variable
            for (int j = 0; j < rs.ListOfRectangles().Count; ++j)
            {
                t[j] = fullModel.NumVar(0, (rs.ListOfRectangles()[j].Minimum()), NumVarType.Float);
                t[j].Name = "t(" + j + ")";
            }


            // For each nonzero cell and each bounding box listed for it, at least one selected
            // rectangle must pass checkBBox1 on that box and checkBBox2 on that cell.
            if (OrModelBBox)
            {
                //MODEL bb
                fb.FBBoxes(rs.myMatrix());

                //Z model constraints
                int k;
                this.zeqnum = 0;
                ILOG.Concert.ILinearNumExpr zexpr = fullModel.LinearNumExpr();
                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0)
                        {
                            for (int p = 0; p < fb.matrixofBBoxList[i, j].Count; p++)
                            {
                                box = (BoundingBox)fb.matrixofBBoxList[i, j][p];
                                k = 0;
                                for (int o = 0; o < rs.ListOfRectangles().Count; o++)
                                {
                                    if ((rs.ListOfRectangles()[o].checkBBox1(box)) && (rs.ListOfRectangles()[o].checkBBox2(i, j)))
                                    {
                                        zexpr.AddTerm(1, z[o]);
                                        k = k + 1;
                                    }
                                }
                                // k counts the matching rectangles. With no match the row would
                                // read 0 >= 1, so no row is added for that box.
                                if (k != 0)
                                {
                                    zeqn[this.zeqnum] = fullModel.AddGe(zexpr, 1);
                                    this.zeqnum = this.zeqnum + 1;

                                }
                                // Clearing lets the same expression object be reused for the next
                                // box.
                                zexpr.Clear();
                            }
                        }
                    }
                }

            }

            //aggregate model
            if (OrModelAgg)
            {
                // bij is the smallest positive contribution, binMatrix coefficient times Minimum,
                // that any rectangle makes to the cell. It starts at 20, so contributions of 20 or
                // more never lower it, and a cell no rectangle covers keeps 20.
                double bij;
                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0)
                        {
                            bij = 20;
                            ILOG.Concert.ILinearNumExpr yexpr = fullModel.LinearNumExpr();
                            for (int o = 0; o < rs.ListOfRectangles().Count; o++)
                            {
                                if (rs.ListOfRectangles()[o].binMatrix()[i, j] * rs.ListOfRectangles()[o].Minimum() < bij && rs.ListOfRectangles()[o].binMatrix()[i, j] != 0)
                                    bij = rs.ListOfRectangles()[o].binMatrix()[i, j] * rs.ListOfRectangles()[o].Minimum();
                            }
                            // Example: an entry of 7 with contributions 3 and 5 gives bij 3. Since
                            // 7/3 is 2.33, the row becomes 1*z_a + 2*z_b >= 3. An entry of 6
                            // divides exactly, so the row keeps 3*z_a + 5*z_b >= 6.
                            if ((Math.Ceiling(rs.myMatrix()[i, j] / bij) - (rs.myMatrix()[i, j] / bij)) > .001)
                            {
                                for (int o = 0; o < rs.ListOfRectangles().Count; o++)
                                {
                                    yexpr.AddTerm(Math.Ceiling(rs.ListOfRectangles()[o].binMatrix()[i, j] * rs.ListOfRectangles()[o].Minimum() / bij), z[o]);
                                }
                                this.fmaggeqn.Add(fullModel.AddGe(yexpr, Math.Ceiling(rs.myMatrix()[i, j] / bij)));
                            }
                            else
                            {
                                for (int o = 0; o < rs.ListOfRectangles().Count; o++)
                                {
                                    yexpr.AddTerm(rs.ListOfRectangles()[o].binMatrix()[i, j] * rs.ListOfRectangles()[o].Minimum(), z[o]);
                                }
                                this.fmaggeqn.Add(fullModel.AddGe(yexpr, rs.myMatrix()[i, j]));
                            }
                        }
                    }
                }
            }
            // Coverage equalities: for each nonzero cell, the sum of binMatrix coefficients times
            // t must equal the entry. q numbers these rows row by row, the same cell order used
            // everywhere else.
            ILOG.Concert.ILinearNumExpr xexpr;
            q = 0;

            //Setup block coverage constraints
            for (int i = 0; i < rs.rownum; i++)
            {
                for (int j = 0; j < rs.colnum; j++)
                {
                    if (rs.myMatrix()[i, j] != 0)
                    {
                        xexpr = fullModel.LinearNumExpr();
                        for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                        {
                            xexpr.AddTerm(rs.ListOfRectangles()[k].binMatrix()[i, j], t[k]);
                        }
                        eeqn[q] = fullModel.AddEq(xexpr, rs.myMatrix()[i, j]);
                        q++;
                    }
                }
            }

            //setup link constraints
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                ILOG.Concert.ILinearNumExpr texpr = fullModel.LinearNumExpr();
                texpr.AddTerm(rs.ListOfRectangles()[k].Minimum(), z[k]);
                teqn[k] = fullModel.AddLe(t[k], texpr);
            }

            ILOG.Concert.ILinearNumExpr obj1expr = fullModel.LinearNumExpr();
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                obj1expr.AddTerm(1, z[k]);
            }

            // obj4 is stored so that SolvefullModel can remove it after solving.
            obj4 = fullModel.AddMinimize(obj1expr, "number of rectangles selected");

        }

        /// <summary>
        /// Solves fullModel, then copies z, t, the bounds and the gap into fields. Removing obj4
        /// leaves the model without an objective until SetfullModel runs again.
        /// </summary>
        public void SolvefullModel()
        {
            fullModel.Solve();
            vz = fullModel.GetValues(z);
            vt = fullModel.GetValues(t);

            UB = fullModel.GetObjValue();
            LB = fullModel.BestObjValue;
            gap = fullModel.MIPRelativeGap;
            fullModel.Remove(obj4);

        }


        /// <summary>
        /// Builds the master over binary y. The objective counts selected rectangles, masterBBox
        /// adds bounding-box covering rows, and masterAgg adds aggregated rounded rows, built the
        /// same way as in SetfullModel with y in place of z. With neither flag set, the master has
        /// only its objective.
        /// </summary>
        public void Setmaster(string dataFile)
        {
            ILOG.Concert.ILinearNumExpr Yexpr;

            if (masterBBox)
            {
                int k;

                this.yeqnum = 0;
                Yexpr = master.LinearNumExpr();
                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0)
                        {
                            for (int p = 0; p < fb.matrixofBBoxList[i, j].Count; p++)
                            {
                                box = (BoundingBox)fb.matrixofBBoxList[i, j][p];
                                k = 0;
                                for (int o = 0; o < rs.ListOfRectangles().Count; o++)
                                {
                                    if ((rs.ListOfRectangles()[o].checkBBox1(box)) && (rs.ListOfRectangles()[o].checkBBox2(i, j)))
                                    {
                                        Yexpr.AddTerm(1, y[o]);
                                        k = k + 1;
                                    }
                                }
                                if (k != 0)
                                {
                                    // yeqnum rises only when a row is actually added, so the
                                    // filled part of yeqn stays contiguous.
                                    yeqn[this.yeqnum] = master.AddGe(Yexpr, 1);
                                    this.yeqnum = this.yeqnum + 1;

                                }
                                Yexpr.Clear();
                            }
                        }
                    }
                }
            }

            //aggregate model
            if (masterAgg)
            {
                double bij;
                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0)
                        {
                            bij = 20;
                            ILOG.Concert.ILinearNumExpr yexpr = master.LinearNumExpr();
                            for (int o = 0; o < rs.ListOfRectangles().Count; o++)
                            {
                                if (rs.ListOfRectangles()[o].binMatrix()[i, j] * rs.ListOfRectangles()[o].Minimum() < bij && rs.ListOfRectangles()[o].binMatrix()[i, j] != 0)
                                    bij = rs.ListOfRectangles()[o].binMatrix()[i, j] * rs.ListOfRectangles()[o].Minimum();
                            }
                            if ((Math.Ceiling(rs.myMatrix()[i, j] / bij) - (rs.myMatrix()[i, j] / bij)) > .001)
                            {
                                for (int o = 0; o < rs.ListOfRectangles().Count; o++)
                                {
                                    yexpr.AddTerm(Math.Ceiling(rs.ListOfRectangles()[o].binMatrix()[i, j] * rs.ListOfRectangles()[o].Minimum() / bij), y[o]);
                                }
                                // The aggregated rows are collected in a list because the number
                                // of nonzero cells is only known while walking the matrix.
                                this.aggeqn.Add((master.AddGe(yexpr, Math.Ceiling(rs.myMatrix()[i, j] / bij))));
                            }
                            else
                            {
                                for (int o = 0; o < rs.ListOfRectangles().Count; o++)
                                {
                                    yexpr.AddTerm(rs.ListOfRectangles()[o].binMatrix()[i, j] * rs.ListOfRectangles()[o].Minimum(), y[o]);
                                }
                                this.aggeqn.Add((master.AddGe(yexpr, rs.myMatrix()[i, j])));
                            }
                        }
                    }
                }
            }

            //min shapes objs
            ILOG.Concert.ILinearNumExpr obj1expr = master.LinearNumExpr();
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                obj1expr.AddTerm(1, y[k]);
            }
            // The objective counts the rectangles chosen in the master.
            obj1 = master.AddMinimize(obj1expr, "number of rectangles selected");
        }

        /// <summary>
        /// Registers a cut callback and a heuristic callback, each given this instance, then
        /// solves. It reads no results itself.
        /// </summary>
        public void Solvemaster()
        {
            master.Use(new Callback.MipCutCallback(this));
            master.Use(new HeuCallback.HCallBack(this));
            master.Solve();
        }

        /// <summary>
        /// Feasibility check for a choice of rectangles. x[k] is rectangle k's weight, and the
        /// weights must reproduce each nonzero entry exactly, with the rows stored in xeqn[0..l-1]
        /// in row-major cell order.
        /// </summary>
        public void Setsubproblem()
        {
            //setup subproblem
            q = 0;
            ILOG.Concert.ILinearNumExpr xexpr;
            for (int i = 0; i < rs.rownum; i++)
            {
                for (int j = 0; j < rs.colnum; j++)
                {
                    if (rs.myMatrix()[i, j] != 0)
                    {
                        xexpr = subproblem.LinearNumExpr();
                        for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                        {
                            xexpr.AddTerm(rs.ListOfRectangles()[k].binMatrix()[i, j], x[k]);
                        }
                        xeqn[q] = subproblem.AddEq(xexpr, rs.myMatrix()[i, j]);
                        q++;
                    }
                }
            }
            ILOG.Concert.ILinearNumExpr obj3expr = subproblem.LinearNumExpr();
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                // Zero coefficients make every feasible x optimal. botpModel replaces this
                // objective later.
                obj3expr.AddTerm(0, x[k]);
            }
            this.obj3 = subproblem.AddMinimize(obj3expr, "total weight");
        }

        /// <summary>
        /// Turns ry into bounds: ry[j] &lt;= 0.1 closes rectangle j, ry[j] &gt;= 0.9 opens it, and
        /// a value in between keeps the bound from the previous call. For example, ry = {1, 0.05,
        /// 0.5} opens x0, closes x1 and leaves x2 as it was.
        /// </summary>
        public void Solvesubproblem(double[] ry)
        {
            for (int j = 0; j < rs.ListOfRectangles().Count; j++)
            {
                if (ry[j] <= .1)
                {
                    x[j].UB = 0;
                }
                else if (ry[j] >= .9)
                {
                    x[j].UB = double.MaxValue;
                }
            }
            // The bounds stay on x after this solve, and RefConflict relies on them when it adds
            // bound constraints.
            subproblem.Solve();
        }

        /// <summary>
        /// Packing model: each w[k] lies in [0, Minimum_k], the covered sum in each nonzero cell
        /// may not exceed the entry, and the objective maximizes the sum of size times w. The
        /// heuristics use it to place as much weight as fits on the rectangles they allow.
        /// </summary>
        public void SetxModel()
        {
            q = 0;
            ILOG.Concert.ILinearNumExpr wexpr;
            for (int i = 0; i < rs.rownum; i++)
            {
                for (int j = 0; j < rs.colnum; j++)
                {
                    if (rs.myMatrix()[i, j] != 0)
                    {
                        wexpr = xModel.LinearNumExpr();
                        for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                        {
                            wexpr.AddTerm(rs.ListOfRectangles()[k].binMatrix()[i, j], w[k]);
                        }
                        // Rows use <= rather than equality, so a partial cover is feasible and the
                        // leftover stays in the matrix for the heuristics.
                        weqn[q] = xModel.AddLe(wexpr, rs.myMatrix()[i, j]);
                        q++;
                    }
                }
            }
            ILOG.Concert.ILinearNumExpr obj5expr = xModel.LinearNumExpr();
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                obj5expr.AddTerm(rs.ListOfRectangles()[k].size, w[k]);
            }
            obj5 = xModel.AddMaximize(obj5expr, "number of rectangles selected");
        }

        /// <summary>
        /// Uses the same cutoffs as Solvesubproblem. Opening a rectangle sets its upper bound to
        /// MaxValue, which replaces the Minimum cap set at creation for all later calls.
        /// </summary>
        public void SolvexModel(double[] ry)
        {
            for (int j = 0; j < rs.ListOfRectangles().Count; j++)
            {
                if (ry[j] <= .1)
                {
                    w[j].UB = 0;
                }
                else if (ry[j] >= .9)
                {
                    w[j].UB = double.MaxValue;
                }
            }
            xModel.Solve();
        }

        /// <summary>
        /// Adds one row per rectangle k: the sum of u over the nonzero cells where binMatrix is 1,
        /// plus u[k+l], must be at least 0. q restarts for each rectangle and counts all nonzero
        /// cells, so u[q] refers to the same cell as xeqn[q].
        /// </summary>
        public void Setdual()
        {
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                ILOG.Concert.ILinearNumExpr dualexpr = dual.LinearNumExpr();
                q = 0;
                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0)
                        {
                            // Example: if rectangle 2 covers only the cells numbered 0 and 3, its
                            // row is u0 + u3 + u[l+2] >= 0.
                            if (rs.ListOfRectangles()[k].binMatrix()[i, j] == 1)
                                dualexpr.AddTerm(1, u[q]);
                            q++;
                        }
                    }
                }
                dualexpr.AddTerm(1, u[k + l]);

                // AddLe(0, expr) states 0 <= expr.
                eqn[k] = dual.AddLe(0, dualexpr);
            }
        }

        /// <summary>
        /// Fixes u[l+k] to 0 for each rectangle with cy[k] &gt;= 0.9. ReSetdualBounds undoes this.
        /// </summary>
        public void SetdualBounds(double[] cy)
        {
            for (int i = l; i < rs.ListOfRectangles().Count + l; i++)
            {
                if (cy[i - l] >= .9)
                {
                    u[i].UB = 0;
                    u[i].LB = 0;
                }
            }
        }

        /// <summary>
        /// Restores the bounds set at creation, free for the cell duals and [0, MaxValue] for the
        /// rectangle duals. It also clears fixings made by Solvedual.
        /// </summary>
        public void ReSetdualBounds()
        {
            for (int i = 0; i < l; i++)
            {
                u[i].UB = double.MaxValue;
                u[i].LB = double.MinValue;
            }
            for (int i = l; i < rs.ListOfRectangles().Count + l; i++)
            {
                u[i].UB = double.MaxValue;
                u[i].LB = 0;
            }
        }

        /// <summary>
        /// Adds the equality sum(entry * u_cell) + sum(Minimum_k * u[l+k]) = -1, where the second
        /// sum covers rectangles with cy &gt; 0.99. It also adds an objective that weights each
        /// rectangle dual 1 when cy &lt; 0.001 and 4 otherwise. ueqn[0] and obj2 refer only to the
        /// most recent call's additions.
        /// </summary>
        public void SetNormalization(double[] cy)
        {
            //normalization
            q = 0;
            ILOG.Concert.ILinearNumExpr dualexpr = dual.LinearNumExpr();
            for (int i = 0; i < rs.rownum; i++)
            {
                for (int j = 0; j < rs.colnum; j++)
                {
                    if (rs.myMatrix()[i, j] != 0)
                    {
                        dualexpr.AddTerm(rs.myMatrix()[i, j], u[q]);
                        q++;
                    }
                }
            }
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                if (cy[k] > .99)
                {
                    // Example: cells with entries 4 and 2 and one chosen rectangle with Minimum 3
                    // give 4u0 + 2u1 + 3u[l+k] = -1.
                    dualexpr.AddTerm(rs.ListOfRectangles()[k].Minimum(), u[k + l]);
                }
            }
            ueqn[0] = dual.AddEq(dualexpr, -1);

            //minimize abs deviation
            ILOG.Concert.ILinearNumExpr dualexpr2 = dual.LinearNumExpr();
            for (int k = l; k < rs.ListOfRectangles().Count + l; k++)
            {
                if (cy[k - l] < .001) //constraint not active
                    dualexpr2.AddTerm(1, u[k]);
                else //constraint active                    
                    dualexpr2.AddTerm(4, u[k]);
            }
            obj2 = dual.AddMinimize(dualexpr2, "dual_soln");
        }

        /// <summary>
        /// oc spans all l + rectangle-count duals, and each entry &gt;= 0.99 fixes the matching u
        /// to 0 until ReSetdualBounds runs. vu is replaced only on an Optimal status, so it
        /// otherwise keeps its previous values or its initial zeros. stopWatch4 adds up time across
        /// calls.
        /// </summary>
        public void Solvedual(double[] cy, double[] oc)
        {
            stopWatch4.Start();
            for (int j = 0; j < rs.ListOfRectangles().Count + l; j++)
            {

                if (oc[j] >= .99)
                {
                    u[j].UB = 0;
                    u[j].LB = 0;
                }
            }
            dual.Solve();

            if (dual.GetStatus() == Cplex.Status.Optimal)
            {

                vu = dual.GetValues(u);

            }
            stopWatch4.Stop();
        }

        /// <summary>
        /// Writes an upper-bound constraint for each x into xeqn[l..]. The conflict is then refined
        /// over the coverage equalities and the bounds left by Solvesubproblem, using prefs.
        /// conflict[i] gives the status of xeqn[i].
        /// </summary>
        public void RefConflict()
        {
            stopWatch2.Start();

            for (int i = 0; i < rs.ListOfRectangles().Count; i++)
            {
                //constrain each variable
                xeqn[l + i] = subproblem.UpperBound(x[i]);
            }

            subproblem.RefineConflict(xeqn, this.prefs);
            conflict = subproblem.GetConflict(xeqn);

            stopWatch2.Stop();
        }

        /// <summary>
        /// Writes the constraint's text form followed by a blank line. swc exists only when cut
        /// writing was requested.
        /// </summary>
        public void WriteCuts(IConstraint mc)
        {
            swc.WriteLine(mc);
            swc.WriteLine();
        }

        /// <summary>
        /// Turns a fractional y vector into a 0/1 cover. xModel first packs weight on the
        /// rectangles my allows; those with w &gt; 0.0001 become 1, the rest 0, and their weights
        /// are subtracted from the live matrix. Whatever remains is then peeled off greedily, one
        /// rectangle picked by FindMax at a time, until the remaining sum is at most 0.01. my is
        /// changed in place and returned, and HObjV counts packed rectangles plus greedy steps.
        /// </summary>
        public double[] GreedyHeuristic(double[] my)
        {
            double aggregatecount = 0;
            for (int i = 0; i < rs.ListOfRectangles().Count; i++)
            {
                aggregatecount = aggregatecount + my[i];
            }
            // SolvexModel reads my as bounds, so it must run before my is overwritten below.
            SolvexModel(my);
            wx = xModel.GetValues(w);

            HObjV = 0;
            for (int j = 0; j < rs.ListOfRectangles().Count; j++)
            {
                if (wx[j] > 0.0001)
                {
                    my[j] = 1;
                    HObjV++;
                }
                else my[j] = 0;
            }
            // Subtracts each packed weight over the rectangle's rows xi..xf and columns yi..yf.
            // For example, weight 2 on rows 0-1 of column 3 lowers cells (0,3) and (1,3) by 2.
            for (int i = 0; i < rs.ListOfRectangles().Count; i++)
            {
                if (wx[i] > 0.0001)
                {
                    for (int j = rs.ListOfRectangles()[i].xi; j <= rs.ListOfRectangles()[i].xf; j++)
                    {
                        for (int k = rs.ListOfRectangles()[i].yi; k <= rs.ListOfRectangles()[i].yf; k++)
                        {
                            rs.myMatrix()[j, k] = rs.myMatrix()[j, k] - wx[i];
                        }
                    }
                }
            }
            // Refreshing the list for the reduced matrix is why the code below matches rectangles
            // to clist by coordinates rather than by index.
            rs.Update();
            rs.RemoveRect();

            double sum = 0;
            for (int j = 0; j < rs.rownum; j++)
            {
                for (int k = 0; k < rs.colnum; k++)
                {
                    sum = sum + rs.myMatrix()[j, k];

                }
            }
            int max = rs.FindMax();

            // jy is indexed by this copy of the reduced list, taken before the greedy loop changes
            // the list again.
            llist = new System.Collections.Generic.List<Rectangle>();
            for (int j = 0; j < rs.ListOfRectangles().Count; j++)
            {
                llist.Add(rs.ListOfRectangles()[j].Clone());
            }
            jy = new double[llist.Count];
            // Each step subtracts minofrect from every cell of the picked rectangle and lowers sum
            // by indexofrect, then refreshes the list and picks again. The loop ends only once sum
            // falls to 0.01 or below.
            while (sum > .01)
            {
                for (int k = rs.ListOfRectangles()[max].xi; k <= rs.ListOfRectangles()[max].xf; k++)
                {
                    for (int m = rs.ListOfRectangles()[max].yi; m <= rs.ListOfRectangles()[max].yf; m++)
                    {
                        rs.myMatrix()[k, m] = rs.myMatrix()[k, m] - rs.ListOfRectangles()[max].minofrect;
                    }
                }
                sum = sum - rs.ListOfRectangles()[max].indexofrect;

                int igx1 = rs.ListOfRectangles().ElementAt(max).xi;
                int igx2 = rs.ListOfRectangles().ElementAt(max).xf;
                int igy1 = rs.ListOfRectangles().ElementAt(max).yi;
                int igy2 = rs.ListOfRectangles().ElementAt(max).yf;
                for (int i = 0; i < clist.Count; i++)
                {
                    // Coordinates identify the rectangle in the original list. break keeps the
                    // first match, and if nothing matches, my is left unchanged.
                    if (clist[i].xi == igx1 && clist[i].xf == igx2 && clist[i].yi == igy1 && clist[i].yf == igy2)
                    {
                        my[i] = 1;
                        break;
                    }
                }
                for (int i = 0; i < llist.Count; i++)
                {
                    if (llist[i].xi == igx1 && llist[i].xf == igx2 && llist[i].yi == igy1 && llist[i].yf == igy2)
                    {
                        jy[i] = 1;
                        break;
                    }
                }

                rs.Update();
                rs.RemoveRect();
                max = rs.FindMax();

                HObjV++;
            }

            // Restores the live matrix from smatrix so later callers see the original data.
            for (int i = 0; i < rs.rownum; i++)
            {
                for (int j = 0; j < rs.colnum; j++)
                {
                    rs.myMatrix()[i, j] = smatrix[i, j];
                }
            }

            // The list is cleared and refilled with copies from clist, so index-based code sees
            // the original order again.
            rs.ListOfRectangles().Clear();
            for (int j = 0; j < clist.Count; j++)
            {
                rs.ListOfRectangles().Add(clist[j].Clone());
            }

            return my;
        }

        /// <summary>
        /// Like GreedyHeuristic, packs weight with xModel and marks the packed rectangles in my.
        /// The remainder is covered by rebuilding fullModel on the reduced matrix and solving it
        /// for 30 seconds, starting from jy. jy must already be filled by an earlier
        /// GreedyHeuristic call. Rectangles with z above 0.9 are mapped back to clist by
        /// coordinates and set in my.
        /// </summary>
        public double[] HeuristicSoln(double[] my)
        {

            //calc xModel
            SolvexModel(my);
            wx = xModel.GetValues(w);
            HObjV = 0;
            for (int i = 0; i < rs.ListOfRectangles().Count; i++)
            {
                // The cutoff here is 0.01, not the 0.0001 GreedyHeuristic uses.
                if (wx[i] > .01)
                {
                    my[i] = 1;
                    HObjV++;
                }
                else my[i] = 0;
            }
            for (int i = 0; i < rs.ListOfRectangles().Count; i++)
            {
                if (wx[i] > .01)
                {
                    for (int j = rs.ListOfRectangles()[i].xi; j <= rs.ListOfRectangles()[i].xf; j++)
                    {
                        for (int k = rs.ListOfRectangles()[i].yi; k <= rs.ListOfRectangles()[i].yf; k++)
                        {
                            rs.myMatrix()[j, k] = rs.myMatrix()[j, k] - wx[i];
                        }
                    }
                }
            }
            rs.Update();
            rs.RemoveRect();
            // SetfullModel reads the reduced live matrix and list, so z, and vz after solving, are
            // indexed by that list. SolvefullModel also overwrites UB, LB and gap.
            SetfullModel();
            // The 30-second limit stays set on fullModel after this call.
            fullModel.SetParam(Cplex.DoubleParam.TiLim, 30);
            //add to the solution so that we start with current solution
            fullModel.SetVectors(jy, null, z, null, null, null);
            SolvefullModel();

            // Each clist entry with a coordinate match among the selected rectangles is set to 1
            // and adds one to HObjV, on top of the packed count.
            for (int i = 0; i < clist.Count; i++)
            {
                for (int j = 0; j < rs.ListOfRectangles().Count; j++)
                {
                    if (vz[j] > .9 && clist[i].xi == rs.ListOfRectangles()[j].xi && clist[i].xf == rs.ListOfRectangles()[j].xf && clist[i].yi == rs.ListOfRectangles()[j].yi && clist[i].yf == rs.ListOfRectangles()[j].yf)
                    {
                        my[i] = 1;
                        HObjV++;
                        break;
                    }
                }
            }

            // Restores the live matrix cell by cell from smatrix.
            for (int i = 0; i < rs.rownum; i++)
            {
                for (int j = 0; j < rs.colnum; j++)
                {
                    rs.myMatrix()[i, j] = smatrix[i, j];
                }
            }

            rs.ListOfRectangles().Clear();
            for (int k = 0; k < clist.Count; k++)
            {
                rs.ListOfRectangles().Add(clist[k].Clone());
            }
            // Unlike GreedyHeuristic, this method reruns Update and RemoveRect on the restored
            // matrix and list before returning.
            rs.Update();
            rs.RemoveRect();

            return my;
        }

    }
}
