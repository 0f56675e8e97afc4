/*
 * Tests both template entry points in SyncQueue and UIAsync modes, and the ProcessHelper show,
 * reset and close sequence. All UI work runs on one background thread whose message loop belongs
 * to a lazily created main form. RunOnUiThread posts a test body to that thread, waits for it and
 * rethrows its exception on the test thread. Two chained commands turn 41 into 42, which checks
 * that commands run in order and that the converter gets the last result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Nova.Lct.Framework.Common;
using Nova.Lct.Framework.Common.Other.AsyncCommand;
using QuateRel.UI;
using Xunit;

namespace QuateRel.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Each test loops over this array, so both entry points must pass the same assertions with
        /// the same (object[], AsyncCommandType) signature.
        /// </summary>
        static readonly Func<object[], AsyncCommandType, object[]>[] TemplateMethods =
            { Global.AsyncCommandTemplateMethod, Global.AsyncCommandTemplateMethod1 };

        // 两个命令：第一个取参数，第二个在它的结果上加一，并给出 readText 读到的文本
        static List<Func<object[], ResultData>> TwoCommands(Func<string> readText = null)
        {
            // Captured by both lambdas, so the second sees what the first stored. It is fresh per
            // call, so runs do not share it: args {41} sets first to 41 and the second command
            // returns 42.
            int first = 0;
            return new List<Func<object[], ResultData>>
            {
                args => { first = (int)args[0]; return new ResultData() { Values = new object[] { first } }; },
                args => new ResultData() { Values = new object[] { first + 1, readText?.Invoke() } },
            };
        }

        /// <summary>
        /// Passes the last command's Values through unchanged, so the assertions see exactly what
        /// that command returned.
        /// </summary>
        static readonly Func<ResultData, object[]> Converter = resultData => resultData.Values;

        // 整个测试进程只有一个界面线程，如 Windows Forms 程序那样(Mono 的同步上下文绑定在第一个界面线程上)
        static readonly Lazy<Form> MainForm = new Lazy<Form>(() =>
        {
            var shown = new ManualResetEvent(false);
            Form main = null;
            new Thread(() =>
            {
                main = new Form();
                main.Shown += (sender, e) => shown.Set();
                Application.Run(main);
            }) { IsBackground = true }.Start();
            // Waiting for Shown ensures the form's handle exists and its loop is running before
            // Value returns; BeginInvoke on a form without a handle throws.
            shown.WaitOne();
            return main;
        });

        // 在有消息循环的主窗体的界面线程上运行
        static void RunOnUiThread(Action<Form> body)
        {
            Form main = MainForm.Value;
            Exception error = null;
            var done = new ManualResetEvent(false);
            // Exceptions are caught and rethrown on the test thread, because one escaping on the
            // UI thread would not fail this test.
            main.BeginInvoke(new Action(() =>
            {
                try { body(main); }
                catch (Exception ex) { error = ex; }
                done.Set();
            }));
            // The 30-second limit turns a dialog that never closes into a failure instead of a
            // hang.
            Assert.True(done.WaitOne(30000), "the UI thread did not finish");
            if (error != null)
            {
                throw error;
            }
        }

        [Fact]
        public void SyncQueue_ReturnsTheConvertedOutcome()
        {
            foreach (var method in TemplateMethods)
            {
                // SyncQueue takes only commands, converter and initial args, and 41 + 1 gives the
                // expected 42.
                object[] result = method(new object[] { TwoCommands(), Converter, new object[] { 41 } }, AsyncCommandType.SyncQueue);
                Assert.Equal(42, result[0]);
            }
        }

        [Fact]
        public void DialogBranch_ShowsTheRunningPrompt_AndReturnsOnceClosed()
        {
            foreach (var method in TemplateMethods)
            {
                object[] result = null;
                RunOnUiThread(main =>
                {
                    // 第二个命令在工作线程上等界面线程显示它的提示
                    var commands = TwoCommands(() =>
                    {
                        string shown = null;
                        // Polls up to 100 times with 20 ms sleeps, about 2 seconds, until the
                        // dialog shows the second prompt.
                        for (int i = 0; i < 100 && shown != "第二步"; i++)
                        {
                            Thread.Sleep(20);
                            // Invoke from the worker completes only because the UI thread keeps
                            // pumping messages while the template method waits; otherwise this
                            // would deadlock.
                            shown = (string)main.Invoke(new Func<string>(() => Application.OpenForms.OfType<Form_ProcessingEx>().FirstOrDefault()?.ProcessText));
                        }
                        // Returns the last text read, or null if no processing dialog was ever
                        // found.
                        return shown;
                    });
                    result = method(new object[] { commands, new List<string> { "第一步", "第二步" }, Converter, new object[] { 41 }, main, false }, AsyncCommandType.UIAsync);
                    // By the time the template method returns, no processing dialog may remain
                    // open.
                    Assert.Empty(Application.OpenForms.OfType<Form_ProcessingEx>());
                });
                // 42 comes from the chained counter, and 第二步 proves the second prompt was on
                // screen while the second command ran.
                Assert.Equal(new object[] { 42, "第二步" }, result);
            }
        }

        [Fact]
        public void ResetProcessFormText_ChangesTheOpenDialog_AndCloseProcessFormEndsIt()
        {
            string text = null;
            RunOnUiThread(main =>
            {
                // Posted before ShowProcessForm, so it runs only once ShowProcessForm is pumping
                // messages with the dialog open. The test relies on that blocking behaviour to
                // find exactly one dialog.
                main.BeginInvoke(new Action(() =>
                {
                    ProcessHelper.ResetProcessFormText("新的提示");
                    text = Application.OpenForms.OfType<Form_ProcessingEx>().Single().ProcessText;
                    ProcessHelper.CloseProcessForm();
                }));
                // Returns only after CloseProcessForm ends the dialog; otherwise RunOnUiThread
                // times out after 30 seconds.
                ProcessHelper.ShowProcessForm(main, "旧的提示", true);
            });
            Assert.Equal("新的提示", text);
        }
    }
}
