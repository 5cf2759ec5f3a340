/*
 * Backs a labelled folder path row with a button that opens a Windows Forms folder picker. The
 * picker starts at the current SelPath and shows the label as its description. Confirming the
 * picker stores the chosen folder in SelPath and calls the inherited DoSomeThing.
 */
using System.Windows.Input;
using System.Windows.Forms;
using Arsenal.Core.Utils;

namespace Arsenal.Utils.EasyData
{
    public class VMEasyDataGatPath : VMEasyDataItem
    {
        string mLabel;
        string mSelPath;
        bool mPathTextIsEnabled = false;

        public VMEasyDataGatPath(string label, string selPath)
        {
            this.Label = label;
            this.SelPath = selPath;
        }

        public override string AttTypeToString { get => "VMEasyDataGatPath"; }
        public override double Height { get => 30; }

        //------------------------------------
        #region Data

        public string Label
        {
            get => mLabel;
            set
            {
                mLabel = value;
                FirePropertyChanged(nameof(Label));
            }
        }

        /// <summary>
        /// The path text is editable only when both this flag and the inherited IsEnabled are true;
        /// the flag starts false.
        /// </summary>
        public bool PathTextIsEnabled
        {
            get
            {
                return mPathTextIsEnabled && IsEnabled;
            }
            set
            {
                mPathTextIsEnabled = value;
                FirePropertyChanged(nameof(PathTextIsEnabled));
            }
        }

        public string SelPath
        {
            get => mSelPath;
            set
            {
                mSelPath = value;
                FirePropertyChanged(nameof(SelPath));
            }
        }

        #endregion

        public void GetPath()
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = mLabel;
            fbd.SelectedPath = mSelPath;
            fbd.ShowNewFolderButton = true;
            // Cancelling or closing the picker leaves SelPath as it was.
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                // DoSomeThing runs only on OK.
                SelPath = fbd.SelectedPath;
                DoSomeThing();
            }
        }

        public ICommand icmdGetPath => new RelayCommand(p => GetPath());

    }
}
