using System;
using Microsoft.SolverFoundation.Common;
using Microsoft.SolverFoundation.Services;
using SolverFoundation.Plugin.Cplex;

namespace Example
{
    /// <summary>
    /// A host of the plug-in: builds max 3x + 2y over x + y &lt;= 4, x + 3y &lt;= 7, 0 &lt;= x &lt;= 3,
    /// y &gt;= 0, solves it as an LP with its row duals, then with y integral in x + 3y &lt;= 5.5 as a MIP.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            CplexSolver solver = new CplexSolver();
            ILinearModel model = solver;
            int x, y, r1, r2, goal;
            model.AddVariable("x", out x);
            model.AddVariable("y", out y);
            model.SetBounds(x, 0, 3);
            model.SetBounds(y, 0, Rational.PositiveInfinity);
            model.AddRow("r1", out r1);
            model.SetCoefficient(r1, x, 1);
            model.SetCoefficient(r1, y, 1);
            model.SetBounds(r1, Rational.NegativeInfinity, 4);
            model.AddRow("r2", out r2);
            model.SetCoefficient(r2, x, 1);
            model.SetCoefficient(r2, y, 3);
            model.SetBounds(r2, Rational.NegativeInfinity, 7);
            model.AddRow("profit", out goal);
            model.SetCoefficient(goal, x, 3);
            model.SetCoefficient(goal, y, 2);
            model.AddGoal(goal, 0, false);
            CplexParams lp = new CplexParams();
            lp.GetSensitivityReport = true;
            Print("LP", solver.Solve(lp), x, y);
            ILinearSolverSensitivityReport report = (ILinearSolverSensitivityReport)solver.GetReport(LinearSolverReportType.Sensitivity);
            Console.WriteLine("duals: r1 = {0}, r2 = {1}", R(report.GetDualValue(r1)), R(report.GetDualValue(r2)));

            model.SetBounds(r2, Rational.NegativeInfinity, 5.5);
            model.SetIntegrality(y, true);
            Print("MIP", solver.Solve(new CplexParams()), x, y);
        }

        static void Print(string name, ILinearSolution solution, int x, int y)
        {
            Console.WriteLine("{0}: {1}, x = {2}, y = {3}, goal = {4}", name, solution.Result,
                R(solution.GetValue(x)), R(solution.GetValue(y)), R(solution.GetSolutionValue(0)));
        }

        /// <summary>Rounded to 6 decimals for printing (and -0 printed as 0).</summary>
        static double R(Rational r)
        {
            return Math.Round(r.ToDouble(), 6) + 0.0;
        }
    }
}
