/*
 * Runs the repository's built console programs under mono and checks what they print, and renders
 * one web control in memory. Repo finds the repository root once, walking up from the test
 * binaries to the first folder that holds the solution file. Run starts each program from its
 * bin/Debug folder, writes a newline to its input after an optional pause, waits up to 30 seconds
 * and returns standard output followed by standard error. Lines turns that text into lines with
 * carriage returns dropped, so assertions match whole lines whatever the line ending.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.UI;
using Xunit;

namespace Tests
{
    static class Repo
    {
        /// <summary>
        /// Computed once, on first use of Repo; the walk starts with the base directory itself.
        /// </summary>
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Backend.slnx")))
                dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>
        /// Starts a built program as README does (mono, from its bin/Debug), presses Enter after
        /// the pause, and returns what it printed, standard error after standard output.
        /// </summary>
        public static string Run(string folder, string exe, int pause = 0, string args = "")
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", exe + ".exe " + args)
            {
                WorkingDirectory = Path.Combine(Root, folder, "bin", "Debug"),
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
            };
            using (Process process = Process.Start(info))
            {
                // Both streams are drained asynchronously before the pause and the wait, so a
                // program that fills one pipe cannot block waiting for the test to read it.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                Thread.Sleep(pause);
                // The newline answers a program that waits for Enter; a program that has already
                // exited has closed its input, and the IOException from writing to it is ignored.
                try { process.StandardInput.WriteLine(); } catch (IOException) { }
                // Fails the test instead of hanging when a program runs past 30 seconds; the
                // collected output is read only after the exit.
                Assert.True(process.WaitForExit(30000), exe + " did not end");
                return output.Result + error.Result;
            }
        }

        public static string[] Lines(string text)
        {
            // Removes every carriage return before splitting on newline, so output that ends with
            // a newline yields a final empty entry, which the navigator test expects.
            return text.Replace("\r", "").Split('\n');
        }
    }

    public class ProgramTests
    {
        [Fact]
        public void ExecutionContextFlowsOnlyUntilSuppressed()
        {
            // The 1500 ms pause is how long the program runs before the newline is written to its
            // input.
            string[] lines = Repo.Lines(Repo.Run("001_chapter4thread1", "001_chapter4thread1", 1500));
            Assert.Contains("Thread ID: 1", lines);
            Assert.Contains("IsFlowSuppressed: False", lines);
            Assert.Contains("Name: Alice", lines);
            // The exact line "Name: " with nothing after it must appear besides the line carrying
            // a name.
            Assert.Contains("Name: ", lines);
        }

        [Fact]
        public void ThreadsGreetAndTimerWritesTheTime()
        {
            string output = Repo.Run("002_chapter4thread3", "002_chapter4thread3", 3500);
            // The lookbehind counts only greetings not preceded by "Repeat ", so exactly one plain
            // greeting and five repeated ones must each end a line; the time pattern must match at
            // least twice.
            Assert.Single(Regex.Matches(output, "(?<!Repeat )Hello, world\\.$", RegexOptions.Multiline));
            Assert.Equal(5, Regex.Matches(output, "Repeat Hello, world\\.$", RegexOptions.Multiline).Count);
            Assert.True(Regex.Matches(output, "\\d+:\\d\\d:\\d\\d").Count >= 2, output);
        }

        [Fact]
        public void ReadCallbackPrintsDemoLog()
        {
            string output = Repo.Run("003_chapter4thread5", "003_chapter4thread5", 1000);
            string log = File.ReadAllText(Path.Combine(Repo.Root, "003_chapter4thread5", "demo.log"), Encoding.UTF8);
            Assert.Contains("第三步操作中。", output);
            // Carriage returns are stripped on both sides so the log file's whole content is found
            // in the output regardless of line endings.
            Assert.Contains(log.Replace("\r", ""), output.Replace("\r", ""));
        }

        [Fact]
        public void EachHandlerRunsRightAfterItsStage()
        {
            string[] lines = Repo.Lines(Repo.Run("004_charpter22", "004_charpter22"));
            // Take(9) compares only the first nine lines, in this order and including the trailing
            // space on the first, so any further output is allowed.
            Assert.Equal(new[] { "开始处理 ", "开始处理的事件处理...", "准备处理", "处理前的事件处理...", "正在处理中",
                "处理完成", "处理后的事件处理...", "结束处理", "处理完成的事件处理..." }, lines.Take(9));
        }

        [Fact]
        public void NavigatorStepsBackAndForwardAndEnterDropsForwardHistory()
        {
            string output = Repo.Run("006_FolderNavigatorTest", "006_FolderNavigatorTest");
            // The whole output must match exactly; the final empty string comes from the newline
            // after the last printed line.
            Assert.Equal(new[] { "4", "3", "2", "1", "....", "2", "3", "后继中没有内容！", "" }, Repo.Lines(output));
        }

        [Fact]
        public void PersonSurvivesBinarySerialization()
        {
            string[] lines = Repo.Lines(Repo.Run("009_Serialization", "009_Serialization"));
            byte[] bytes = lines[0].Split('-').Select(h => Convert.ToByte(h, 16)).ToArray();
            Assert.Equal(Convert.ToBase64String(bytes), lines[2]);
            Assert.Equal("alice", lines[4]);
        }

        [Fact]
        public void HelloExamplePrintsGreetingAndLength()
        {
            string[] lines = Repo.Lines(Repo.Run("examples/HelloDemo", "HelloDemo", 0, "Bob"));
            Assert.Equal("Hello, Bob", lines[0]);
            Assert.Equal("Length: 10", lines[1]);
        }

        [Fact]
        public void DivRendersItsChildren()
        {
            // Rendered through an HtmlTextWriter over a StringWriter, so no web host is needed.
            htmlRender.Hidden hidden = new htmlRender.Hidden { ID = "myData", Value = "Hello, world." };
            htmlRender.Div div = new htmlRender.Div();
            div.Controls.Add(hidden);
            StringWriter text = new StringWriter();
            div.RenderControl(new HtmlTextWriter(text));
            string html = text.ToString();
            Assert.StartsWith("<div>", html);
            Assert.Contains("<input type=\"hidden\" name=\"myData\" value=\"Hello, world.\" />", html);
            Assert.EndsWith("</div>", html);
        }
    }
}
