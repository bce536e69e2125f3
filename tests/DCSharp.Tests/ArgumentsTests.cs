/*
 * Tests the two argument parsers: the base splitter that lower-cases flags, takes the first as the
 * main flag, and divides other words into variables and parameters, and the parser that derives
 * the task file, task and task parameters.
 */
using Xunit;

namespace DCSharp.Tests
{
    public class ArgumentsTests
    {
        [Fact]
        public void BaseSplitLowersFlagsAndKeepsOtherWordsInOrder()
        {
            // With a count of 2, the first two non-flag words, A and B, become variables and C
            // becomes a parameter, even though the flags sit between them.
            var args = new Cydedex.ConsoleHelper.Arguments(new[] { "A", "--Init", "B", "--FORCE", "C" }, 2);
            Assert.Equal(new[] { "--init", "--force" }, args.Flags);
            Assert.Equal("--init", args.Mainflag);
            Assert.Equal(new[] { "A", "B" }, args.Vars);
            Assert.Equal(new[] { "C" }, args.Params);
        }

        [Fact]
        public void TaskfileGetsCsOnceInAnyCaseAndWordsPastTheTaskGoToIt()
        {
            var args = Arguments.Parse(new[] { "jobs", "Build", "x", "Y" });
            Assert.Equal("jobs.cs", args.Taskfile);
            Assert.Equal("Build", args.Task);
            Assert.Equal(new[] { "x", "Y" }, args.Params);
            // A name already ending in .cs keeps its case and gets no second extension.
            Assert.Equal("Jobs.CS", Arguments.Parse(new[] { "Jobs.CS" }).Taskfile);
            // A flag as the first word leaves no task file, so it is empty.
            Assert.Equal("", Arguments.Parse(new[] { "--version" }).Taskfile);
        }
    }
}
