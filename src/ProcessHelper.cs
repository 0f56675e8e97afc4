/*
 * Manages one shared modal progress form. The show methods close any existing form, create a
 * Form_ProcessingEx owned by the caller and block in ShowDialog. CloseProcessForm and
 * ResetProcessFormText act on that same static instance, which is how completion callbacks in
 * Global end the wait and update the text.
 */
using Nova.LCT.GigabitSystem.Log;
using System;
using System.Windows.Forms;
using QuateRel.UI;

namespace QuateRel
{
    public class ProcessHelper
    {
        protected delegate void ShowProcessFormDele(string msg, bool isShowCancelButton);
        /// <summary>
        /// Only one form is tracked; showing a new one replaces it.
        /// </summary>
        static QuateRel.UI.Form_ProcessingEx _processForm;
        #region 异步线程的执行提示窗体
        public static void ShowProcessForm(Form owner, string msg, bool isShowCancelButton)
        {
            try
            {
                // Closes an earlier form first so it is not left open when the field is
                // overwritten.
                CloseProcessForm();
                _processForm = new Form_ProcessingEx()
                {
                    Owner = owner,
                    StartPosition = FormStartPosition.CenterParent,
                    IsShowCancelButton = isShowCancelButton,                 
                    ProcessText = msg,
                };
                // Blocks until the form is closed. Exceptions are logged and not rethrown.
                _processForm.ShowDialog();
            }
            catch (Exception e)
            {
                SystemLogCtrl.Error(e.ToString());
            }
        }

        //win7需要解决ui阻塞
        public static void ShowProcessForm1(Form owner, string msg, bool isShowCancelButton)
        {
            try
            {
                CloseProcessForm();
                // Same as ShowProcessForm, except that the form is created TopMost.
                _processForm = new Form_ProcessingEx()
                {
                    Owner = owner,
                    StartPosition = FormStartPosition.CenterParent,
                    IsShowCancelButton = isShowCancelButton,
                    TopMost = true,
                    ProcessText = msg,
                };
                _processForm.ShowDialog();
            }
            catch (Exception e)
            {
                SystemLogCtrl.Error(e.ToString());
            }
        }

        public static void CloseProcessForm()
        {
            // The guard makes repeated calls harmless. Nulling the field turns later
            // ResetProcessFormText calls into no-ops.
            if (_processForm != null && !_processForm.IsDisposed)
            {
                _processForm.Close();
                _processForm.Dispose();
                _processForm = null;
            }
        }
        #endregion
        #region 处理进度窗体的文本
        public static void ResetProcessFormText(string msg)
        {
            // No-op when no live form exists.
            if (_processForm != null && !_processForm.IsDisposed)
            {
                _processForm.ProcessText = msg;
            }
        }
        #endregion
    }
}
