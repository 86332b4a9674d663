/*
 * Writes 100,000 random doubles from [0, 1) to a text file, one per line, then prints their mean,
 * which should be near 0.5.
 */
using System;
using System.IO;

namespace RandomGenerate
{
    class Program
    {
        static void Main(string[] args)
        {
            
            StreamWriter OExpData=new StreamWriter("C:\\RunResults\\\\RandNums.txt");
            Random random = new Random();
            double rndnum;
            double sum = 0.0;
            for (int i = 0; i < 100000; ++i)
            {
                rndnum = random.NextDouble();
                sum += rndnum;
                OExpData.WriteLine(rndnum);
            }
            Console.WriteLine("expected val: {0}", sum /100000);
            // Closing flushes the writer's buffered lines to disk.
            OExpData.Close();
        }
    }
}
