/*
 * Backs the Cancel and Apply buttons that close a host dialog window. Cancel always closes it with
 * a false result. Apply asks Criterion first and closes with a true result only when it returns
 * true, then calls the inherited DoSomeThing. ReturnVal keeps the outcome so it can be read after
 * the window has closed.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Input;
using Arsenal.Core.Utils;

namespace Arsenal.Utils.EasyData
{
    public class VMEasyDataExitButtons : VMEasyDataItem
    {
        string mBtApplyName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Visibility mBtCancelVisib;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Visibility mBtApplyVisib;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Window mWinHost;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool mReturnVal = false;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Func<bool> _Criterion;

        /// <summary>
        /// The default Criterion always returns true, so Apply closes at once until a caller
        /// installs a check; the button visibilities are fixed here and their setters raise no
        /// change.
        /// </summary>
        public VMEasyDataExitButtons(Window winHost, bool showCancel, bool showApply, string btApplyName = "Aplicar")
        {
            WinHost = winHost;
            BtApplyName = btApplyName;
            BtCancelVisib = showCancel ? Visibility.Visible : Visibility.Collapsed;
            BtApplyVisib = showApply ? Visibility.Visible : Visibility.Collapsed;
            Criterion = () => { return true; };
        }

        public void Cancel()
        {
            ReturnVal = false;
            // WPF only allows DialogResult on a window opened with ShowDialog, so WinHost must be
            // shown that way before either button is used.
            WinHost.DialogResult = false;
            WinHost.Close();
        }

        public void Apply()
        {
            // When Criterion returns false nothing changes: ReturnVal keeps its value and the
            // window stays open.
            if (Criterion())
            {
                ReturnVal = true;
                WinHost.DialogResult = true;
                WinHost.Close();
                // DoSomeThing runs after Close has been called, so it executes while the window is
                // already closing.
                DoSomeThing();
            }
        }

        public override string AttTypeToString { get => "VMEasyDataExitButtons"; }
        public override double Height { get => 42; }

        //------------------------------------
        #region Data

        public string BtApplyName
        {
            get => mBtApplyName;
            set
            {
                mBtApplyName = value;
                FirePropertyChanged(nameof(BtApplyName));
            }
        }

        public Visibility BtCancelVisib
        {
            get => mBtCancelVisib;
            set => mBtCancelVisib = value;
        }

        public Visibility BtApplyVisib
        {
            get => mBtApplyVisib;
            set => mBtApplyVisib = value;
        }
        public Window WinHost
        {
            get => mWinHost;
            set => mWinHost = value;
        }

        public  bool ReturnVal
        {
            get => mReturnVal;
            set => mReturnVal = value;
        }

        public Func<bool> Criterion
        {
            get => _Criterion;
            set => _Criterion = value;
        }

        #endregion

        //-------------------------
        #region Commands

        public ICommand icmdCancel => new RelayCommand(p => Cancel());

        public ICommand icmdApply => new RelayCommand(p => Apply());

        #endregion

    }
}
