// 替身：外部框架 Nova.Lct.Framework.Common 的异步命令中 src/ 用到的部分
using System;
using System.Collections.Generic;
using System.Threading;

namespace Nova.Lct.Framework.Common
{
    /// <summary>
    /// 命令的返回结果
    /// </summary>
    public class ResultData
    {
        public object[] Values { get; set; }
    }
}

namespace Nova.Lct.Framework.Common.Other.AsyncCommand
{
    public enum AsyncCommandType
    {
        /// <summary>
        /// 同步队列：调用线程等待命令完成
        /// </summary>
        SyncQueue,
        /// <summary>
        /// 界面异步：命令执行时显示等待窗体
        /// </summary>
        UIAsync,
    }

    /// <summary>
    /// 在工作线程上依次执行命令，完成后在工作线程上回调最后一个命令的结果
    /// </summary>
    public class CommonAsyncCommand
    {
        readonly List<Func<object[], ResultData>> _commands;
        readonly Action<ResultData> _completed;
        readonly object[] _args;

        public CommonAsyncCommand(List<Func<object[], ResultData>> commands, Action<ResultData> completed, object[] args)
        {
            _commands = commands;
            _completed = completed;
            _args = args;
        }

        public void Execute()
        {
            new Thread(() => _completed(Run(_commands, _args, null))) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 依次执行命令，每个命令前先报告它的序号，返回最后一个命令的结果
        /// </summary>
        internal static ResultData Run(List<Func<object[], ResultData>> commands, object[] args, Action<int> beforeCommand)
        {
            ResultData result = null;
            for (int i = 0; i < commands.Count; i++)
            {
                beforeCommand?.Invoke(i);
                result = commands[i](args);
            }
            return result;
        }
    }

    /// <summary>
    /// 同 CommonAsyncCommand，但提示文本和完成回调交回调用 Execute 的线程(界面线程的消息循环)执行
    /// </summary>
    public class UIAsyncCommand
    {
        readonly List<Func<object[], ResultData>> _commands;
        readonly List<string> _prompts;
        readonly Action<ResultData> _completed;
        readonly object[] _args;
        readonly Action<string> _showText;

        public UIAsyncCommand(List<Func<object[], ResultData>> commands, List<string> prompts, Action<ResultData> completed,
            object userState, object tag, object[] args, Action<string> showText)
        {
            _commands = commands;
            _prompts = prompts;
            _completed = completed;
            _args = args;
            _showText = showText;
        }

        public void Execute()
        {
            SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
            new Thread(() =>
            {
                ResultData result = CommonAsyncCommand.Run(_commands, _args, i =>
                {
                    if (i < _prompts.Count)
                    {
                        string text = _prompts[i];
                        context.Post(_ => _showText(text), null);
                    }
                });
                context.Post(_ => _completed(result), null);
            }) { IsBackground = true }.Start();
        }
    }
}
