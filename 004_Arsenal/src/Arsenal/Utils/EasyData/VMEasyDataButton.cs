/*
 * Backs a button row showing an image, a main text and an optional sub text. Binding through
 * icmdClick calls Click. Click runs the caller-supplied DoClick action, then marks WasClicked and
 * finally calls the inherited DoSomeThing. The row height follows the sub text: 42 without it, 60
 * with it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arsenal.Core.Utils;

namespace Arsenal.Utils.EasyData
{
    public class VMEasyDataButton : VMEasyDataItem
    {
        string mBtText;
        string mBtTextSub;
        ImageSource mBtImage;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        System.Windows.Window mWinHostInst;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool mWasClicked = false;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Action mDoClick;

        public VMEasyDataButton(ImageSource btImage, string text, string textSub = null)
        {
            BtImage      = btImage;
            BtText       = text;
            BtTextSub    = textSub;
        }
        /// <summary>
        /// DoClick must be assigned before a click, since nothing here gives it a default;
        /// WasClicked is set only after DoClick returns, so an exception thrown by DoClick leaves
        /// the flag as it was.
        /// </summary>
        public void Click()
        {
            DoClick();
            WasClicked = true;
            DoSomeThing();
        }

        public override string AttTypeToString { get => "VMEasyDataButton"; }
        public override double Height { get => (string.IsNullOrEmpty(mBtTextSub) ? 42 : 60); }

        //------------------------------------
        #region Data

        public string BtText
        {
            get => mBtText;
            set
            {
                mBtText = value;
                FirePropertyChanged(nameof(BtText));
            }
        }
        public string BtTextSub
        {
            get => mBtTextSub;
            set
            {
                // BtTextSubVisib and Height are both computed from mBtTextSub, so this setter also
                // raises the change for them to keep the visibility and row height in step.
                mBtTextSub = value;
                FirePropertyChanged(nameof(BtTextSub));
                FirePropertyChanged(nameof(BtTextSubVisib));
                FirePropertyChanged(nameof(Height));
            }
        }
        public Visibility BtTextSubVisib => string.IsNullOrEmpty(mBtTextSub) ? Visibility.Collapsed : Visibility.Visible;

        public ImageSource BtImage
        {
            get => mBtImage;
            set
            {
                mBtImage = value;
                FirePropertyChanged(nameof(BtImage));
            }
        }
        
        public System.Windows.Window WinHost
        {
            get => mWinHostInst;
            set => mWinHostInst = value;
        }

        #endregion
        //------------------------
        #region Commands
        public ICommand icmdClick => new RelayCommand(c => Click());

        /// <summary>
        /// Once true, the flag stays true; Click never resets it, only a direct assignment can.
        /// </summary>
        public bool WasClicked
        {
            get => mWasClicked;
            set => mWasClicked = value;
        }

        public Action DoClick
        { 
            get=>mDoClick;
            set=> mDoClick =value;
        }

        #endregion
    }
}
