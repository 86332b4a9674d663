using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>Runs a built program as its user does: in a fresh working directory, with the
    /// input placed under the name the program opens (C:\IMRT\\name on Linux).</summary>
    static class Run
    {
        public const string Sample = "3\n4\n2\t3\t3\t1\n2\t5\t5\t1\n0\t4\t4\t0";

        public static string NewDir(string matrix = Sample, string name = "sample.txt")
        {
            string dir = Path.Combine(Path.GetTempPath(), "imrt-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            if (matrix != null)
                File.WriteAllText(Path.Combine(dir, @"C:\IMRT\\" + name), matrix);
            return dir;
        }

        public static string Program(string assembly, string dir, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, assembly + ".dll"));
            foreach (string a in args) psi.ArgumentList.Add(a);
            using (Process p = System.Diagnostics.Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new Exception(assembly + " exited " + p.ExitCode + ": " + error + output);
                return output;
            }
        }

        public static string Result(string dir, string name)
        {
            return File.ReadAllText(Path.Combine(dir, name));
        }
    }
}

namespace Tests
{
    /// <summary>In-process tests that open C:\IMRT\\ files need the working directory: they run
    /// one at a time in this collection.</summary>
    [Xunit.CollectionDefinition("working directory", DisableParallelization = true)]
    public class WorkingDirectory
    {
        public static string Enter(string matrix = Run.Sample)
        {
            string dir = Run.NewDir(matrix);
            Directory.SetCurrentDirectory(dir);
            return dir;
        }
    }
}
