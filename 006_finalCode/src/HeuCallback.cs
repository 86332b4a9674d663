/*
 * Hands CPLEX the stored vector hsm.sy as values for hsm.y whenever there is no incumbent yet or
 * its objective exceeds hsm.fs, the count the cut callback keeps with sy.
 */
using ILOG.Concert;
using ILOG.CPLEX;

namespace finalCode
{
    internal class HeuCallback
    {
        /// <summary>
        /// This callback is for the heuristic solution.
        /// </summary>
        internal class HCallBack : Cplex.HeuristicCallback
        {
            private SolveModel hsm;

            internal HCallBack(SolveModel sm)
            {
                hsm = sm;
            }

            public override void Main()
            {
                if (!HasIncumbent() || IncumbentObjValue > hsm.fs)
                {
                    SetSolution(hsm.y, hsm.sy);
                }
            }
        }
    }
}
