/*
 * Passes the first command-line argument, or a default file name, to Selection, which runs the
 * chosen heuristic.
 */
namespace Heuristics
{
    class Program
    {
        static void Main(string[] args)
        {
            string DataFile = "case1_beam1.txt";
            if (args.Length > 0)
            {
                DataFile = args[0];
            }

            new Selection(DataFile);
        }   
    }
}
