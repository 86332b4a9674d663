/*
 * Decomposes the matrix with two CPLEX models linked by multipliers s. In the subproblem,
 * continuous x[k] capped at min[k] (rectangle k's Minimum()) must rebuild every nonzero cell
 * exactly. In the master, binary y[k] can carry optional cover and aggregate rows. Each round
 * minimizes sum (1 - s[k]·min[k])·y[k] and sum s[k]·x[k], whose total bounds the problem from
 * below with x[k] ≤ min[k]·y[k] relaxed. The count of positive x[k] gives an upper bound, and s
 * then moves along the subgradient. At the end, x is re-solved on the best upper-bound rectangles
 * and the results are reported.
 */
using System;
using System.Collections.Generic;
using ILOG.Concert;
using ILOG.CPLEX;
using System.IO;


namespace Heuristics
{
    /// <summary>
    /// An inclusive block of cells, rows xi to xf and columns yi to yf, whose minimum, maximum,
    /// size and derived values are computed from read.mymat() when it is constructed.
    /// </summary>
    class Rectangle : ICloneable
    {

        public int xi; //x subscript of upper left corner
        public int yi; //y subscript of upper left corner
        public int xf; //x subscript of lower right corner
        public int yf; // y subscript of lower right corner
        public BoundingBox box; //to show the boundary of rectangle
        public int m; //x coordinate 
        public int n; //y coordinate
        ReadData read;
        public int[,] binaryMatrix;
        /// <summary>
        /// minofrect and maxofrect are set by Minimum and Maximum, and indexofrect is size times
        /// minofrect.
        /// </summary>
        public double minofrect;
        public double maxofrect;
        public double[,] sbmofrect;
        public double indexofrect;
        public int size;
        /// <summary>
        /// Set true only when the block has at least two cells that all hold one value; nothing
        /// sets it back to false.
        /// </summary>
        public bool sameint;

        public Rectangle()
        {
        }

        /// <summary>
        /// The call order matters: Index needs minofrect from Minimum, and SameIntensity needs size
        /// from Index as well as both extremes.
        /// </summary>
        public Rectangle(int xi_, int xf_, int yi_, int yf_, ReadData reader_)
        {
            box = new BoundingBox();
            read = reader_;
            xi = xi_;
            xf = xf_;
            yi = yi_;
            yf = yf_;
            binMatrix();
            Minimum();
            Maximum();
            Submatrix();
            Index();
            SameIntensity();
        }

        /// <summary>
        /// For rows 1 to 2 and columns 0 to 2, size is 6; with minofrect 4, indexofrect is 24, the
        /// total removed when the minimum is subtracted from every cell.
        /// </summary>
        public void Index()
        {
            int row = xf - xi + 1;
            int col = yf - yi + 1;
            size = row * col;
            indexofrect = row * col * minofrect;
        }
        /// <summary>
        /// Copies the block's cells into a zero-based array, so sbmofrect[0, 0] is the cell at (xi,
        /// yi).
        /// </summary>
        public void Submatrix()
        {
            sbmofrect = new double[xf - xi + 1, yf - yi + 1];
            int a = 0;
            int b = 0;
            for (int i = xi; i <= xf; i++)
            {
                for (int j = yi; j <= yf; j++)
                {
                    sbmofrect[a, b] = read.mymat()[i, j];
                    b++;
                }
                b = 0;
                a++;
            }
        }

        /// <summary>
        /// Each call allocates a new full-size matrix holding 1 inside the block and 0 elsewhere.
        /// LR uses entry [i, j] as the coefficient marking whether this rectangle covers cell (i,
        /// j).
        /// </summary>
        public int[,] binMatrix()
        {
            binaryMatrix = new int[read.norow(), read.nocol()];
            for (int i = xi; i <= xf; i++)
            {
                for (int j = yi; j <= yf; j++)
                {
                    binaryMatrix[i, j] = 1;
                }
            }
            return binaryMatrix;
        }

        /// <summary>
        /// Reads the matrix again on each call. An empty range, with xi above xf or yi above yf,
        /// leaves the result at Double.MaxValue.
        /// </summary>
        public double Minimum()
        {
            minofrect = Double.MaxValue;
            for (int i = xi; i <= xf; i++)
            {
                for (int j = yi; j <= yf; j++)
                {
                    if (read.mymat()[i, j] < minofrect)
                    {
                        minofrect = read.mymat()[i, j];
                    }
                }
            }
            return minofrect;
        }

        public double Maximum()
        {
            maxofrect = Double.MinValue;
            for (int i = xi; i <= xf; i++)
            {
                for (int j = yi; j <= yf; j++)
                {
                    if (read.mymat()[i, j] > maxofrect)
                    {
                        maxofrect = read.mymat()[i, j];
                    }
                }
            }
            return maxofrect;
        }


        public void SameIntensity()
        {
            // A size above 1.1 means at least two cells, so a single cell never counts as same
            // intensity.
            if (maxofrect == minofrect && size > 1.1)
            {
                sameint = true;
            }
        }

        /// <summary>
        /// Returns true when the block lies strictly inside the box's limits: columns from box.r +
        /// 1 to box.l - 1 and rows from box.u + 1 to box.d - 1. The box is also kept in the box
        /// field.
        /// </summary>
        public bool checkBBox1(BoundingBox box1)
        {
            box = box1;
            if ((yf <= box.l - 1) && (yi >= box.r + 1) && (xf <= box.d - 1) && (xi >= box.u + 1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when cell (m_, n_) lies in the block, edges included; the cell is also
        /// stored in m and n.
        /// </summary>
        public bool checkBBox2(int m_, int n_)
        {
            m = m_;
            n = n_;
            if ((yi <= n) && (n <= yf) && (xi <= m) && (m <= xf))
            {
                return true;
            }
            return false;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Copies field by field: the arrays are cloned, and box and read are replaced by the
        /// results of their own Clone methods.
        /// </summary>
        public Rectangle Clone()
        {
            Rectangle rect = new Rectangle();
            rect.binaryMatrix = (int[,])binaryMatrix.Clone();
            rect.box = box.Clone();
            rect.indexofrect = indexofrect;
            rect.minofrect = minofrect;
            rect.m = m;
            rect.n = n;
            rect.read = read.Clone();
            rect.sbmofrect = (double[,])sbmofrect.Clone();
            rect.size = size;
            rect.maxofrect = maxofrect;
            rect.sameint = sameint;
            rect.xf = xf;
            rect.xi = xi;
            rect.yf = yf;
            rect.yi = yi;
            return rect;
        }


    }

    class LR
    {
        public StreamWriter sw;
        public ReadSubmatrix rs;
        public ReadData redata;
        public FindBBoxes fb;
        BoundingBox box;

        public Cplex master;
        public Cplex subproblem;
        public INumVar[] x;
        public INumVar[] y;
        /// <summary>
        /// s holds one nonnegative multiplier per rectangle and g the subgradient. vy and vx hold
        /// the latest master and subproblem values, cy the 0/1 pattern of the current x, and by the
        /// best such pattern found so far.
        /// </summary>
        public double[] s;
        public double[] g;
        public double[] vy;
        public double[] by;
        public double[] cy;
        public double[] vx;
        /// <summary>
        /// eqn holds one equation per nonzero cell; zeqn holds the master's box cover rows and
        /// aggeqn its aggregate rows.
        /// </summary>
        public IConstraint[] eqn;
        public IConstraint[] zeqn;
        public List<IConstraint> aggeqn;
        IObjective obj1;
        IObjective obj2;

        /// <summary>
        /// l counts nonzero cells and q indexes eqn while it is filled. p scales the step and is
        /// halved after 30 rounds without a better LBmax.
        /// </summary>
        public int l;
        int q;
        public double p;

        public double ss;
        public double sg;
        public int UBcounter;
        public double LBcounter;
        public double LBmax;

        int noimp;
        int zeqnum;
        double UB;
        double LB;
        int lpcount;
        int bucount;

        public int card;
        public double totalBOT;
        public long TicksS;
        public long TicksC;

        public DateTime TimerS;
        public DateTime TimerC;

        public bool masteragg; 
        public bool masterbbox;
        public bool optmaster;

        /// <summary>
        /// The flags choose whether the master gets aggregate rows and box cover rows, and whether
        /// it is solved by CPLEX or in closed form.
        /// </summary>
        public LR(string dataFile, bool optionAgg, bool optionBBox, bool optionOpt)
        {

            sw = new StreamWriter("C:\\RunResults\\LRResults.txt", true);
            rs = new ReadSubmatrix(dataFile);
            redata = new ReadData(dataFile);
            fb = new FindBBoxes(dataFile);

            rs.RemoveRect();
            fb.FBBoxes(rs.myMatrix());

            master = new Cplex();
            subproblem = new Cplex();
            master.SetOut(null);
            subproblem.SetOut(null);

            TimerS = DateTime.Now;
            TimerC = DateTime.Now;
            TicksS = TimerS.Ticks;
            TicksC = TimerC.Ticks;

            l = 0;
            for (int i = 0; i < rs.rownum; i++)
            {
                for (int j = 0; j < rs.colnum; j++)
                {
                    if (rs.myMatrix()[i, j] != 0)
                    {
                        l++;
                    }
                }
            }

            y = new INumVar[rs.ListOfRectangles().Count];
            x = new INumVar[rs.ListOfRectangles().Count];
            s = new double[rs.ListOfRectangles().Count];
            g = new double[rs.ListOfRectangles().Count];
            vy = new double[rs.ListOfRectangles().Count];
            by = new double[rs.ListOfRectangles().Count];
            cy = new double[rs.ListOfRectangles().Count];
            vx = new double[rs.ListOfRectangles().Count];
            eqn = new IConstraint[l];
            aggeqn = new List<IConstraint>();
            zeqn = new IConstraint[fb.numb];



            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                y[k] = master.NumVar(0, 1, NumVarType.Bool);
                y[k].Name = "y(" + k + ")";
            }

            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                // The upper bound min[k] is the same value that multiplies y[k] in the relaxed
                // coupling x[k] ≤ min[k]·y[k].
                x[k] = subproblem.NumVar(0, rs.ListOfRectangles()[k].Minimum(), NumVarType.Float);
                x[k].Name = "x(" + k + ")";
            }
        

            p = 2;
            UB = Double.MaxValue;
            LB = Double.MinValue;


            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                s[k] = 0;
            }

            masteragg = optionAgg;
            optmaster = optionOpt;
            masterbbox = optionBBox;


            Setsubproblem();
            Setmaster();


            // The loop stops when the bounds meet, when p falls below 0.005 (after nine halvings
            // from 2 it is about 0.0039), or after 1.8E10 ticks. A tick is 100 ns, so that limit
            // is 1800 seconds.
            while (UB != LB && p >= 0.005 && (TicksC - TicksS) <= 1.8E10)
            {
                Solvemaster();
                Solvesubproblem();
                // LB is this round's bound, not the best one; the best is kept in LBmax.
                LB = LBcounter;


                for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                {
                    // g[k] is the amount by which the current solutions exceed x[k] ≤ min[k]·y[k].
                    g[k] = vx[k] - rs.ListOfRectangles()[k].Minimum() * vy[k];
                    sg += g[k] * g[k];
                }

                // The step length comes from the gap: p = 2, UB = 10, LB = 7 and sg = 4 give ss =
                // 1.5. A multiplier that would go negative is set to 0, so s[k] = 0.2 with g[k] =
                // -0.5 becomes 0.
                ss = p * (UB - LB) / sg;

                for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                {
                    if (s[k] + ss * g[k] > 0)
                    {
                        s[k] = s[k] + ss * g[k];
                    }
                    else
                    {
                        s[k] = 0;
                    }
                }

                // This is checked before LBmax is updated below. An improvement resets noimp to 0,
                // and the increment then leaves it at 1.
                if (noimp > 29)
                {
                    p /= 2;
                    noimp = 0;
                }
                sg = 0;

                if (LBcounter > LBmax)
                {
                    LBmax = LBcounter;
                    noimp = 0;
                }
                noimp++;
                // Both solves add to LBcounter with +=, so it must be zero before the next
                // Solvemaster.
                LBcounter = 0;
                TimerC = DateTime.Now;
                TicksC = TimerC.Ticks;
            }


            // by is the y pattern of the best upper bound. x is re-solved with every other
            // rectangle capped at 0, and the reported values come from that solve.
            Solvesubproblem2(by);
            vx = subproblem.GetValues(x);
            totalBOT = 0;
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                totalBOT += vx[k];
            }

            card = 0;
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                // Values at or below 0.0001 count as unused rectangles.
                if (vx[k] > 0.0001)
                {
                    card++;
                }
            }

            Console.WriteLine(dataFile);
            sw.WriteLine(dataFile);
            Console.WriteLine("UB: {0} and LB: {1}", UB, LBmax);
            Console.WriteLine("lp counter: {0}, best UB at: {1}", lpcount, bucount);
            Console.WriteLine("cardinality: {0}", card);
            Console.WriteLine("total beam-on-time: {0}", totalBOT);
            sw.WriteLine("UB: {0}", UB);
            sw.WriteLine("LB: {0}", LBmax);
            sw.WriteLine("p: {0}", p);
            sw.WriteLine("total number of iterations: {0}", lpcount);
            sw.WriteLine("cardinality: {0}", card);
            sw.WriteLine("total beam-on-time: {0}", totalBOT);
        }

        /// <summary>
        /// Each nonzero cell (i, j) gets the equation sum of binMatrix()[i, j]·x[k] = cell value,
        /// so x must rebuild the cell exactly; q ends equal to l.
        /// </summary>
        public void Setsubproblem()
        {
            q = 0;
            for (int i = 0; i < rs.rownum; i++)
            {
                for (int j = 0; j < rs.colnum; j++)
                {
                    if (rs.myMatrix()[i, j] != 0)
                    {
                        ILinearNumExpr temp_ = subproblem.LinearNumExpr();
                        for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                        {
                            temp_.AddTerm(rs.ListOfRectangles()[k].binMatrix()[i, j], x[k]);
                        }
                        eqn[q] = subproblem.AddEq(temp_, rs.myMatrix()[i, j]);
                        q++;
                    }
                }
            }
        }

        public void Setmaster()
        {
            // For each nonzero cell and each of its distinct boxes, at least one chosen rectangle
            // must cover the cell and lie strictly inside the box. A row is added only if some
            // rectangle qualifies, because an empty sum ≥ 1 could never hold.
            if (masterbbox)
            {
                fb.FBBoxes(rs.myMatrix());

                zeqnum = 0;
                int zz;
                ILinearNumExpr zeqmaster = master.LinearNumExpr();

                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0)
                        {
                            for (int way = 0; way < fb.matrixofBBoxList[i, j].Count; way++)
                            {
                                box = (BoundingBox)fb.matrixofBBoxList[i, j][way];
                                zz = 0;
                                for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                                {
                                    if (rs.ListOfRectangles()[k].checkBBox1(box) && rs.ListOfRectangles()[k].checkBBox2(i, j))
                                    {
                                        zeqmaster.AddTerm(1, y[k]);
                                        zz++;
                                    }
                                }
                                if (zz != 0)
                                {
                                    zeqn[zeqnum] = master.AddGe(zeqmaster, 1);
                                    zeqnum++;
                                }
                                zeqmaster.Clear();
                            }
                        }
                    }
                }
            }

            if (masteragg)
            {
                for (int i = 0; i < rs.rownum; i++)
                {
                    for (int j = 0; j < rs.colnum; j++)
                    {
                        if (rs.myMatrix()[i, j] != 0)
                        {
                            // mm ends as the smallest minimum among rectangles covering the cell,
                            // or stays 20 if none is below 20.
                            double mm = 20;
                            ILinearNumExpr aggregateMaster = master.LinearNumExpr();
                            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                            {
                                if (rs.ListOfRectangles()[k].binMatrix()[i, j] * rs.ListOfRectangles()[k].Minimum() < mm && rs.ListOfRectangles()[k].binMatrix()[i, j] != 0)
                                {
                                    mm = rs.ListOfRectangles()[k].binMatrix()[i, j] * rs.ListOfRectangles()[k].Minimum();
                                }
                            }

                            // When value / mm is not whole, the coefficients and right side are
                            // rounded up in units of mm. Value 7 with mm 2 gives right side 4, and
                            // a covering rectangle with minimum 3 gets coefficient 2. Value 6 with
                            // mm 2 is whole, so the plain row with coefficients min[k] and right
                            // side 6 is used.
                            if (Math.Ceiling(rs.myMatrix()[i, j] / mm) - rs.myMatrix()[i, j] / mm > 0.001)
                            {
                                for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                                {
                                    aggregateMaster.AddTerm(Math.Ceiling((rs.ListOfRectangles()[k].binMatrix()[i, j] * rs.ListOfRectangles()[k].Minimum()) / mm), y[k]);
                                }
                                aggeqn.Add(master.AddGe(aggregateMaster, Math.Ceiling(rs.myMatrix()[i, j] / mm)));

                            }
                            else
                            {
                                for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                                {
                                    aggregateMaster.AddTerm(rs.ListOfRectangles()[k].binMatrix()[i, j] * rs.ListOfRectangles()[k].Minimum(), y[k]);
                                }
                                aggeqn.Add(master.AddGe(aggregateMaster, rs.myMatrix()[i, j]));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Solving with CPLEX respects any rows added by Setmaster. Otherwise y[k] is set to 1
        /// exactly where its coefficient 1 - s[k]·min[k] is negative, which ignores those rows.
        /// s[k] = 0.5 and min 3 give -0.5, so y[k] = 1 and LBcounter falls by 0.5.
        /// </summary>
        public void Solvemaster()
        {
            if (optmaster)
            {
                ILinearNumExpr Master1 = master.LinearNumExpr();
                for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                {
                    Master1.AddTerm(1 - s[k] * rs.ListOfRectangles()[k].Minimum(), y[k]);
                }
                obj1 = master.AddMinimize(Master1, "# of rect");
                master.Solve();
                LBcounter += master.GetObjValue();
                vy = master.GetValues(y);
                // The objective is removed so that the next round can add one with new
                // multipliers.
                master.Remove(obj1);
            }
            else
            {
                for (int k = 0; k < rs.ListOfRectangles().Count; k++)
                {
                    if ((1 - s[k] * rs.ListOfRectangles()[k].Minimum()) < 0)
                    {
                        LBcounter += 1 - s[k] * rs.ListOfRectangles()[k].Minimum();
                        vy[k] = 1;

                    }
                    else
                    {
                        vy[k] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// FindUpperBound counts on the vx values from this solve, so it runs before the objective
        /// is removed for the next round.
        /// </summary>
        public void Solvesubproblem()
        {
            lpcount++;
            ILinearNumExpr subproblem1 = subproblem.LinearNumExpr();
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                subproblem1.AddTerm(s[k], x[k]);
            }
            obj2 = subproblem.AddMinimize(subproblem1, "total weight");
            subproblem.Solve();
            LBcounter += subproblem.GetObjValue();
            vx = subproblem.GetValues(x);
            FindUpperBound();
            subproblem.Remove(obj2);
        }

        /// <summary>
        /// The zero objective makes this a pure feasibility solve, with each x[i] allowed up to
        /// min[i] only where ry[i] exceeds 0.9.
        /// </summary>
        public void Solvesubproblem2(double[] ry)
        {
            for (int i = 0; i < rs.ListOfRectangles().Count; i++)
            {
                if (ry[i] > 0.9)
                {
                    x[i].UB = rs.ListOfRectangles()[i].Minimum();
                }
                else
                {
                    x[i].UB = 0;
                }
            }


            ILinearNumExpr zsub = subproblem.LinearNumExpr();
            for (int k = 0; k < rs.ListOfRectangles().Count; k++)
            {
                zsub.AddTerm(0, x[k]);
            }
            obj2 = subproblem.AddMinimize(zsub, "feasibility check");

            subproblem.Solve();


        }

        /// <summary>
        /// Counts rectangles whose x is above 0.001 as an upper bound and keeps the smallest count.
        /// cy is cloned into by because cy is overwritten on every call.
        /// </summary>
        public void FindUpperBound()
        {
            UBcounter = 0;
            for (int i = 0; i < rs.ListOfRectangles().Count; i++)
            {
                if (vx[i] > 0.001)
                {
                    cy[i] = 1;
                    UBcounter++;
                }
                else
                {
                    cy[i] = 0;
                }
            }
            if (UB > UBcounter)
            {
                UB = UBcounter;
                bucount = lpcount;
                by = (double[])cy.Clone();
            }
        }
    }
}
