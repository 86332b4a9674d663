using System;
using System.IO;

namespace RandomGenerate
{
    class Program
    {
        static void Main(string[] args)
        {
            
            StreamWriter OExpData=new StreamWriter("C:\\RunResults\\\\RandNums.txt");
            Random ooo = new Random();
            double rndnum;
            double tmp = 0.0;
            for (int i = 0; i < 100000; ++i)
            {
                // NextDouble returns values in [0, 1), so the average of 100000 draws should
                // approach 0.5.
                rndnum = ooo.NextDouble();
                tmp += rndnum;
                OExpData.WriteLine(rndnum);
            }
            // Divides by the loop count; both 100000 literals must change together.
            Console.WriteLine("expected val: {0}", tmp /100000);
            OExpData.Close();
        }
    }
}
