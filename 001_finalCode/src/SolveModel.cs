using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ILOG.Concert;
using ILOG.CPLEX;

namespace finalCode
{
    /// <summary>
    /// Builds and solves the rectangle-cover integer program for one data file. All of the work,
    /// including logging to the results file, happens in the constructor.
    /// </summary>
    class SolveModel
    {
        #region Fields/Variables
        public StreamWriter sw;
        public ReadSubmatrix rs;
        public FindBBoxes fb;
        public ReadData redata;
        private BoundingBox box;

        #region CPLEX Model Declaration
        public Cplex fullModel;

        public INumVar[] t;
        public INumVar[] z;
        public INumVar[] x;
        public INumVar[] y;
        public INumVar[] w;
        public INumVar[] u;

        public double[] vt;
        public double[] vz;
        public double[] vx;
        public double[] vy;
        public double[] wx;
        public double[] vu;

        public IConstraint[] zeqn;
        public IConstraint[] eeqn;
        public IConstraint[] teqn;
        public IConstraint[] yeqn;
        public List<IConstraint> aggeqn;
        public List<IConstraint> fmaggeqn;
        public IConstraint[] xeqn;
        public IConstraint[] weqn;
        public IConstraint[] eqn;
        public IConstraint[] ueqn;

        public IObjective obj4;
        public IObjective obj1;
        public IObjective obj3;
        public IObjective obj5;
        public IObjective obj2;
        #endregion

        public int l;
        private int q;

        private double UB;
        private double LB;

        private double totalBOT;
        private double card;

        private double gap;

        private double[] prefs;

        public Cplex.ConflictStatus[] conflict;
        public bool OriginalModel;
        public bool DualModelUsed;
        public bool OrModelBBox;
        public bool OrModelAgg;
        private int yeqnum;
        private int zeqnum;

        public double[] sy;
        public double HObjV;
        public double fs;
        public double[,] smatrix;

        private List<Rectangle> clist;
        private List<Rectangle> llist;
        public double[] jy;
        public int nc;
        public int nc2;
        public int nc3;
        public int ni;
        #endregion

        public SolveModel(string dataFile)
        {
            // Opened in append mode, so each run adds its block to the same results file. The
            // writer is closed when the constructor ends, also when it ends with an exception.
            sw = new StreamWriter(@"C:\RunResults\\fcResults.txt", true);

            try
            {
                #region Data Setup
                sw.WriteLine(dataFile);
                rs = new ReadSubmatrix(dataFile); // will read in test case file and create a neg 1's matrix 
                redata = new ReadData(dataFile); // read in test case file

                // Must run before any array below is sized, since every array length is taken from the
                // rectangle list as it stands after this call.
                rs.RemoveRect(); //Remove 0 rectangles from the list (in original order/indexing)


                #region Call BoundingBox Finder
                fb = new FindBBoxes(dataFile); // create an instance to run findbboxes with
                // Fills fb.numb, which sizes zeqn and yeqn below. SetfullModel calls FBBoxes again on
                // the same matrix, so both calls must see the same matrix for the count to stay valid.
                fb.FBBoxes(rs.myMatrix()); // calls bbox methods; adds the BBoxList to an ArrayList which is one of the *[,] dimensions
                #endregion
                #endregion

                #region CPLEX Model Setup

                fullModel = new Cplex(); // create cplex instance
                fullModel.SetWarning(null); // avoid warning msgs

                // Gives one equality row per nonzero cell, so eeqn must have exactly l slots. A matrix
                // of all zeros gives l = 0 and no equality rows.
                l = 0; // number of nonzero squares in modified matrix
                #region Count nonzero squares in modified matrix
                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0) 
                            l++;
                    }
                }
                #endregion

                // Notice the lengths of the below variables are not all the same; and hence different notations are needed to run the run model

                y = new INumVar[rs.ListOfRectangles().Count];
                x = new INumVar[rs.ListOfRectangles().Count];
                w = new INumVar[rs.ListOfRectangles().Count];
                // Sized for one slot per rectangle plus one per nonzero cell. The constraints arrays
                // use the same scheme.
                u = new INumVar[rs.ListOfRectangles().Count + l];
                //w being ws of every rectangle; w's are like the z's for the y and x conversion.
                teqn = new IConstraint[rs.ListOfRectangles().Count];
                zeqn = new IConstraint[fb.numb];
                eeqn = new IConstraint[l];
                yeqn = new IConstraint[fb.numb];
                xeqn = new IConstraint[l + rs.ListOfRectangles().Count];
                aggeqn = new List<IConstraint>();
                fmaggeqn = new List<IConstraint>();
                weqn = new IConstraint[l];
                eqn = new IConstraint[rs.ListOfRectangles().Count];
                ueqn = new IConstraint[1];
                vz = new double[rs.ListOfRectangles().Count];
                vt = new double[rs.ListOfRectangles().Count];
                vy = new double[rs.ListOfRectangles().Count];
                vx = new double[rs.ListOfRectangles().Count];
                sy = new double[rs.ListOfRectangles().Count];

                // Only the bounding-box cover constraints are generated. The big-M aggregation block
                // is switched off.
                OrModelBBox = true;
                OrModelAgg = false;

                //variables v denote values of model solution/parameter;; ex vz denotes solution of z variables ..

                SetfullModel(); // put together the model
                // Sets a time limit of 1800 seconds. If it is hit, UB and LB can differ, and the gap
                // records how far apart they are.
                fullModel.SetParam(Cplex.DoubleParam.TiLim, 1800);
                SolvefullModel(); // solve it

                #endregion

            

                #region Log of the UB, LB, and Gap
                Console.WriteLine("UB: {0} ", UB);
                Console.WriteLine("LB: {0}", LB);
                Console.WriteLine("gap: {0}", gap);
                sw.WriteLine("UB: {0} ", UB);
                sw.WriteLine("LB: {0}", LB);
                sw.WriteLine("gap: {0}", gap);
                sw.WriteLine();
                #endregion
            }
            finally
            {
                sw.Close();
            }
        } // end Solution

        #region fullModel Generator Method
        public void SetfullModel()
        {
            // Each call rebuilds the whole model from scratch. The z and t arrays are re-created,
            // and the old objects are not reused.
            fullModel.ClearModel(); // clear the model so we don't reference any past models we've run

            //*************Variable Declarations
                z = new INumVar[rs.ListOfRectangles().Count];
                t = new INumVar[rs.ListOfRectangles().Count];
            for (int l = 0; l < rs.ListOfRectangles().Count; ++l) // Set up INumVar's using indexes of the ListOfRectangles
            {
                //Variables indices are taken directly from the rs.ListOfRectangles

                // MY Cplex INumVar z Variables
                z[l] = fullModel.NumVar(0, 1, NumVarType.Bool); // use IloCplex to create INumVar z as Boolean 0 or 1
                z[l].Name = "z(" + l + ")";
            }
            for (int l = 0; l < rs.ListOfRectangles().Count; ++l)
            {
                // t[l] is the weight of rectangle l. It is capped at that rectangle's Minimum(),
                // and the min-dimension constraint below ties this cap to z[l].
                t[l] = fullModel.NumVar(0, rs.ListOfRectangles()[l].Minimum(), NumVarType.Float);
                t[l].Name = "t(" + l + ")";
            }
            //*************Variable Declarations

            #region Constraints
            if (OrModelBBox == true)
            {
                // Recomputes the boxes, so zeqnum can never exceed fb.numb, which was set by the
                // same call with the same matrix.
                fb.FBBoxes(rs.myMatrix()); // this gets fed into the constraint generator below
                zeqnum = 0;
                
                //****************Equation for all z's in each bbox
                ILinearNumExpr zs = fullModel.LinearNumExpr(); // make an expression for linear constraints
                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0)
                        {
                            // Cells that are zero have no box list, which is why every access is
                            // guarded by the nonzero test.
                            for (int k = 0; k < fb.matrixofBBoxList[i, j].Count; k++)
                            {
                                box = (BoundingBox)fb.matrixofBBoxList[i, j][k]; // recall this returns a bbox object; easiest way is just cast from arraylist type to bbox type
                                int e = 0;
                                for (int l = 0; l < rs.ListOfRectangles().Count; l++)
                                {
                                    // A rectangle counts for a box only when it both matches the
                                    // box and covers cell (i, j). Every box that has at least one
                                    // such rectangle forces at least one of them to be chosen.
                                    if (rs.ListOfRectangles()[l].checkBBox1(box) && rs.ListOfRectangles()[l].checkBBox2(i, j)) // then entry in rectangle coincides with coordinates of this specific bbox
                                    {
                                        zs.AddTerm(1, z[l]);
                                        e++;
                                    }
                                }
                                // A box that no rectangle fits gets no row, because a constraint
                                // of the form 0 >= 1 would make the model infeasible.
                                if (e != 0)
                                {
                                    zeqn[zeqnum] = fullModel.AddGe(zs, 1);
                                    zeqnum++;
                                }
                                // The same expression object is reused for every box, so it has to
                                // be cleared after each use. Otherwise terms would carry over from
                                // one box to the next.
                                zs.Clear();
                             }
                        }
                    }
                }
                //****************Equation for all z's in each bbox
            }

            if (OrModelAgg == true)
            {
                //this is the bigM aggregation constraint
                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0)
                        {
                            // Starts at 20, so any weighted entry that is 20 or more never lowers
                            // it. If no rectangle covers the cell, bigM stays at 20.
                            double bigM = 20; // big M becomes the smallest nonzero weighted entry of this cell
                            ILinearNumExpr a = fullModel.LinearNumExpr();
                            for (int l = 0; l < rs.ListOfRectangles().Count; l++)
                            {
                                if (rs.ListOfRectangles()[l].binMatrix()[i, j] * rs.ListOfRectangles()[l].Minimum() < bigM && rs.ListOfRectangles()[l].binMatrix()[i, j] != 0)
                                {
                                    bigM = rs.ListOfRectangles()[l].binMatrix()[i, j] * rs.ListOfRectangles()[l].Minimum(); 
                                }
                            }
                            // Tests whether the cell value divided by bigM is a whole number,
                            // within a tolerance of 0.001. Example: 7 / 2 = 3.5 takes the
                            // rounded-up branch with right-hand side 4. 6 / 2 = 3 keeps the exact
                            // coefficients.
                            if (Math.Ceiling(rs.myMatrix()[i, j] / bigM) - rs.myMatrix()[i, j] / bigM > .001)//this is attempting to catch non integer RHS's; with some allotted rounding error
                            {
                                for (int l = 0; l < rs.ListOfRectangles().Count; l++)
                                {
                                    a.AddTerm(Math.Ceiling(rs.ListOfRectangles()[l].binMatrix()[i, j] * rs.ListOfRectangles()[l].Minimum() / bigM), z[l]);
                                }
                                fmaggeqn.Add(fullModel.AddGe(a, Math.Ceiling(rs.myMatrix()[i, j] / bigM)));
                            }
                            else
                            {
                                for (int l = 0; l < rs.ListOfRectangles().Count; l++)
                                {
                                    a.AddTerm(rs.ListOfRectangles()[l].binMatrix()[i, j] * rs.ListOfRectangles()[l].Minimum(), z[l]);
                                }
                                fmaggeqn.Add(fullModel.AddGe(a, (rs.myMatrix()[i, j])));
                            }
                        }

                    }
                }
                
                //this is the bigM aggregation constraint
            }

            q = 0;

            //*****Equation for the exact area index model constraint
            for (int i = 0; i < rs.rownum; i++) // index model constraint generation
            {
                for (int j = 0; j < rs.colnum; j++)
                {
                    if (rs.myMatrix()[i, j] != 0)
                    {
                        ILinearNumExpr es = fullModel.LinearNumExpr();
                        for (int l = 0; l < rs.ListOfRectangles().Count; l++)
                        {
                            // Requires the weights t of the rectangles covering (i, j) to add up
                            // to exactly the cell value. This is the exact-sum condition of the
                            // model.
                            es.AddTerm(rs.ListOfRectangles()[l].binMatrix()[i, j], t[l]);
                        }
                        // q counts only the nonzero cells, so it indexes eeqn densely from 0 to l
                        // - 1.
                        eeqn[q] = fullModel.AddEq(es, rs.myMatrix()[i, j]);
                        q++; // recall this gives q total number of constraints
                    }
                }
            }

            //*****Equation for the min dimension constraint
            for (int l = 0; l < rs.ListOfRectangles().Count; l++)
            {
                ILinearNumExpr min = fullModel.LinearNumExpr();
                
                        min.AddTerm(rs.ListOfRectangles()[l].Minimum(), z[l]);
                        // Enforces t[l] <= Minimum() * z[l]. An unselected rectangle is therefore
                        // forced to weight 0, and a selected one can take up to its Minimum().
                        teqn[l] = fullModel.AddLe(t[l], min);
                   
            }

            #endregion

            #region Min & Max Area Restraint Objective Functions
            ILinearNumExpr maxdim = fullModel.LinearNumExpr();
            for (int i = 0; i < rs.ListOfRectangles().Count; i++)
            {
                maxdim.AddTerm(1, z[i]);
            }
            // Minimizing the sum of the z variables minimizes the number of rectangles selected.
            obj4 = fullModel.AddMinimize(maxdim, "number of rectangles selected");
            #endregion

        }
        #endregion

        #region fullModel Solve/Output Method
        public void SolvefullModel()
        {
            // GetValues and GetObjValue further down need an incumbent. If the time limit passes
            // with no feasible solution, they throw a Concert exception, which Program catches.
            fullModel.Solve(); // solves the model

            vz = fullModel.GetValues(z);
            vt = fullModel.GetValues(t);

            UB = fullModel.GetObjValue();
            // The best bound found so far. Together with UB it defines MIPRelativeGap.
            LB = fullModel.BestObjValue;
            gap = fullModel.MIPRelativeGap;
            // Removes the objective so that the next SetfullModel call can add a fresh one.
            // ClearModel also clears it.
            fullModel.Remove(obj4);
        }
        #endregion
    }
}
