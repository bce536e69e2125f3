/*
 * Runs the built executable end to end and checks its exit code, standard output and standard
 * error together. Each test writes task sources into its own temporary folder and calls Run once
 * or more, so the build and run steps see the same files. Builds leave a library beside the
 * source, and several tests change that library's write time to force a rebuild or to show that
 * none happens. The expected strings show the description is printed only when a build happens.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace DCSharp.Tests
{
    /// <summary>
    /// Each test starts the built DCSharp.exe in a fresh temporary folder, as a user would.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Task source with a Description constant and three tasks: Echo succeeds and prints its
        /// two words, Fail returns false and Boom throws. Each one drives a different exit code.
        /// </summary>
        const string Tasks = "using System;\npublic class DTasks\n{\n    public const string Description = \"My tasks\";\n"
            + "    public static bool Echo(string a, string b) { Console.WriteLine(a + \"+\" + b); return true; }\n"
            + "    public static bool Fail() { return false; }\n"
            + "    public static bool Boom() { throw new Exception(\"boom\"); }\n}\n";

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own empty folder, and
        /// Dispose removes it.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        (int code, string output, string error) Run(params string[] args)
        {
            // The executable is expected in the test output folder, and the words are joined with
            // spaces and not quoted, so test words must not contain spaces.
            var info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DCSharp.exe"))
            {
                Arguments = string.Join(" ", args),
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(info))
            {
                // Reading standard error in the background while standard output is read keeps
                // either pipe from filling and stalling the child process.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Windows line endings are changed to plain newlines so the expected strings can
                // use \n.
                return (process.ExitCode, output.Replace("\r\n", "\n"), error.Result.Replace("\r\n", "\n"));
            }
        }

        public void Dispose() => Directory.Delete(dir, true);

        void Write(string name, string source)
        {
            File.WriteAllText(Path.Combine(dir, name), source);
        }

        [Fact]
        public void InitWritesStarterFileAndRefusesToOverwriteWithoutForce()
        {
            Assert.Equal(0, Run("jobs", "--init").code);
            Assert.Contains("public class DTasks", File.ReadAllText(Path.Combine(dir, "jobs.cs")));
            Write("jobs.cs", "changed");
            var refused = Run("jobs", "--init");
            // Exit code 3 means the file exists, and the unchanged content shows nothing was
            // written.
            Assert.Equal(3, refused.code);
            Assert.Equal("Error: File jobs.cs exists\n", refused.error);
            Assert.Equal("changed", File.ReadAllText(Path.Combine(dir, "jobs.cs")));
            Assert.Equal(0, Run("jobs", "--init", "--force").code);
            Assert.Contains("ATask", File.ReadAllText(Path.Combine(dir, "jobs.cs")));
        }

        [Fact]
        public void RunBuildsTheStarterFileAndCallsTheTask()
        {
            Run("jobs", "--init");
            var run = Run("jobs", "ATask");
            // The first run builds jobs.dll, so the starter description comes before the task
            // output.
            Assert.Equal((0, "DTasks Description\nHello, world!\n", ""), run);
            Assert.True(File.Exists(Path.Combine(dir, "jobs.dll")));
        }

        [Fact]
        public void RunPassesWordsAsArgumentsAndMapsEachFailureToItsCode()
        {
            Write("t.cs", Tasks);
            Assert.Equal((0, "My tasks\nx+y\n", ""), Run("t", "Echo", "x", "y"));
            // Each failure writes nothing to standard output: 4 for a false result, 5 for a thrown
            // exception, 11 for an unknown task, 6 for a missing source and 10 for a missing
            // DTasks class.
            Assert.Equal((4, "", "Error: Task Returns Error\n"), Run("t", "Fail"));
            Assert.Equal((5, "", "Error: Task InnerException\n"), Run("t", "Boom"));
            Assert.Equal((11, "", "Error: Task Not Found\n"), Run("t", "Missing"));
            Assert.Equal((6, "", "Error: Task file missing.cs not found.\n"), Run("missing", "ATask"));
            Write("other.cs", "public class Other { }");
            Assert.Equal((10, "", "Error: DTasks Class Not Found\n"), Run("other", "A"));
            Write("bad.cs", "public class DTasks { public static bool A() { return 1 } }");
            var bad = Run("bad", "A");
            Assert.Equal(7, bad.code);
            // Compiler errors such as the missing semicolon go to standard output with code 7, and
            // no library is left behind.
            Assert.Contains("error CS1525", bad.output);
            Assert.False(File.Exists(Path.Combine(dir, "bad.dll")));
        }

        [Fact]
        public void CompileRebuildsEveryTimeAndPrintsTheDescription()
        {
            Write("t.cs", Tasks);
            Assert.Equal((0, "My tasks\n", ""), Run("t", "--compile"));
            // Setting the library back a day shows that --compile rebuilds even when the library
            // is newer than the source.
            File.SetLastWriteTimeUtc(Path.Combine(dir, "t.dll"), DateTime.UtcNow.AddDays(-1));
            Assert.Equal((0, "My tasks\n", ""), Run("t", "--compile"));
            Assert.True(File.GetLastWriteTimeUtc(Path.Combine(dir, "t.dll")) > DateTime.UtcNow.AddHours(-1));
        }

        [Fact]
        public void ListPrintsEachTaskOnItsOwnLine()
        {
            Write("t.cs", Tasks);
            Assert.Equal((0, "My tasks\nEcho\nFail\nBoom\n", ""), Run("t", "--list"));
            // The first call builds and prints the description, and the second finds the library
            // current and lists only the task names.
            Assert.Equal((0, "Echo\nFail\nBoom\n", ""), Run("t", "--list"));
        }

        [Fact]
        public void DescriptionReadsOnlyABuiltLibrary()
        {
            Write("t.cs", Tasks);
            // Without a built library, --description fails with 9 and does not compile.
            Assert.Equal((9, "", "Error: Open DLL\n"), Run("t", "--description"));
            Run("t", "--compile");
            Assert.Equal((0, "My tasks\n", ""), Run("t", "--description"));
            Write("n.cs", "public class DTasks { public static bool A() { return true; } }");
            // The build succeeds, but a class without Description ends with 8.
            Assert.Equal((8, "", "Error: No Description Found\n"), Run("n", "--compile"));
        }

        [Fact]
        public void VersionPrintsTheVersion()
        {
            Assert.Equal((0, "1.0.3\n", ""), Run("--version"));
        }

        [Fact]
        public void UsageIsPrintedWithTheCodeForBadParamsOrBadFlag()
        {
            var usage = Run("jobs");
            Assert.Equal(1, usage.code);
            Assert.StartsWith("Dinamic CSharp 1.0.3\nUsage:\n", usage.output);
            // A task followed by a flag, or a task file followed by --version, is a parameter
            // error with code 1, while an unknown or second flag gives 2.
            Assert.Equal(1, Run("jobs", "ATask", "--list").code);
            Assert.Equal(1, Run("jobs", "--version").code);
            Assert.Equal(2, Run("jobs", "--bogus").code);
            Assert.Equal(2, Run("jobs", "--init", "--other").code);
            var init = Run("--init");
            Assert.Equal((1, usage.output, ""), init);
        }

        [Fact]
        public void TaskFileChangedAfterItsBuildIsRebuiltBeforeTheNextRun()
        {
            Write("t.cs", Tasks);
            Assert.Equal(4, Run("t", "Fail").code);
            Write("t.cs", Tasks.Replace("return false", "return true"));
            // The changed source is newer than the backdated library, so the next run rebuilds,
            // prints the description and Fail now succeeds.
            File.SetLastWriteTimeUtc(Path.Combine(dir, "t.dll"), DateTime.UtcNow.AddDays(-1));
            Assert.Equal((0, "My tasks\n", ""), Run("t", "Fail"));
        }
    }
}
