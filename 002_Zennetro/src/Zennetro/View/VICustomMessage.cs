/*
 * Configurable modal message box whose content comes from properties it binds to on itself. The
 * constructor stores the texts and images, fills the Yes, No and Cancel captions from the button
 * option, and then sets DataContext to itself; each ...Visib property collapses its element when
 * the matching text is empty or the image is null. Each button handler records an enDlgResult in
 * DlgResult and closes the window. The static ShowDialog overloads build the window, give it an
 * owner through Controller, show it modally and return that result, and the most recently
 * constructed instance is also kept in the static LastDlg.
 */
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Zennetro.Service;

namespace Zennetro.View
{
    public partial class VICustomMessage : Window
    {
        /// <summary>
        /// Most recently constructed dialog, set by both constructors; it keeps pointing at that
        /// instance after it closes, until another dialog is built.
        /// </summary>
        private static VICustomMessage _lastDlg;
        private ImageSource _img;
        private ImageSource _imgDetail;
        private ImageSource _imgBtNo;
        private ImageSource _imgBtYes;
        private ImageSource _imgBtCancel;
        private enButtonsOpt _btOpt;
        private string _btCancelMsg;
        private string _btNoMsg;
        private string _btYesMsg;
        private string _title;
        private string _mainText;
        private string _exTitle;
        private string _exContent;
        private bool _showCbDontShow;
        private bool _CbDontShowIsChecked;
        private string _btGoMsg;
        private string _btLaterMsg;
        private enDlgResult _dlgResult;
        public static VICustomMessage LastDlg { get => _lastDlg;
            set
            {
                _lastDlg = value;
            }
        }
        /// <summary>
        /// The parameterless constructor leaves every text and image unset, so every ...Visib
        /// property returns Collapsed, and DataContext is not assigned here.
        /// </summary>
        public VICustomMessage()
        {
            InitializeComponent();

            LastDlg = this;
        }
        public VICustomMessage(string MainText,
                                enButtonsOpt buttonsOpt,
                                ImageSource img = null,
                                bool beep = false,
                                string title = null,
                                string btGOmsg = null,
                                string btLaterMsg = null,
                                bool showCbDontShow = false,
                                string expanderTitle = null,
                                string expanderContent = null,
                                string btYesmsg = null,
                                string btNomsg = null,
                                string btCancelmsg = null,
                                ImageSource imgDetail = null,
                                ImageSource imgBtYes = null,
                                ImageSource imgBtNo = null,
                                ImageSource imgBtCancel = null)
        {
            InitializeComponent();
            //------------------------------------------------------
            MainTextMsg = MainText;
            ButtonsOpt = buttonsOpt;
            Img = img;
            TitleMsg = title;
            GoBtMsg = btGOmsg;
            BtLaterMsg = btLaterMsg;
            ShowCbDontShow = showCbDontShow;
            ExpanderTile = expanderTitle;
            ExpanderContent = expanderContent;
            ImgDetail = imgDetail;
            ImgBtYes = imgBtYes;
            ImgBtNo = imgBtNo;
            ImgBtCancel = imgBtCancel;

            // Captions come from resources for the fixed options; the btYesmsg, btNomsg and
            // btCancelmsg arguments are used only for Custom and are ignored otherwise. A caption
            // left null hides its button through the matching ...Visib property.
            switch (ButtonsOpt)
            {
                // OK shows a single button: the Yes button, captioned OK.
                case enButtonsOpt.OK:
                    btYesMsg = Properties.Resources.String_OK;
                    break;
                // The Cancel caption goes on the No button, so clicking it reports enDlgResult.No,
                // not Cancel.
                case enButtonsOpt.OKCancel:
                    btYesMsg = Properties.Resources.String_OK;
                    btNoMsg = Properties.Resources.String_Cancel;
                    break;
                case enButtonsOpt.YesNo:
                    btYesMsg = Properties.Resources.String_Yes;
                    btNoMsg = Properties.Resources.String_No;
                    break;
                // Only this option and Custom give btCancelMsg a value, so for every other option
                // btCancelVisib is Collapsed.
                case enButtonsOpt.YesNoCancel:
                    btYesMsg = Properties.Resources.String_Yes;
                    btNoMsg = Properties.Resources.String_No;
                    btCancelMsg = Properties.Resources.String_Cancel;
                    break;
                case enButtonsOpt.Custom:
                    btYesMsg = btYesmsg;
                    btNoMsg = btNomsg;
                    btCancelMsg = btCancelmsg;
                    break;
                // None leaves all three captions null, so those three buttons are hidden; Go and
                // Later still show if their captions were given.
                case enButtonsOpt.None:
                    break;
                default:
                    break;
            }

            // The beep plays during construction, before the window is shown.
            if (beep)
                SystemSounds.Beep.Play();

            LastDlg = this;

            // Assigned after every property is set, so the bindings' first read sees the final
            // values.
            DataContext = this;
        }

        /// <summary>
        /// Builds the dialog, lets Controller pick its owner, shows it modally and returns the
        /// DlgResult set by the clicked button. If the window closes without a button handler
        /// running, the result is enDlgResult's default value.
        /// </summary>
        public static enDlgResult ShowDialog(string MainText,
                                enButtonsOpt buttonsOpt,
                                ImageSource img = null,
                                bool beep = false,
                                string title = null,
                                string btGOmsg = null,
                                string btLaterMsg = null,
                                bool showCbDontShow = false,
                                string expanderTitle = null,
                                string expanderContent = null,
                                string btYesmsg = null,
                                string btNomsg = null,
                                string btCancelmsg = null,
                                ImageSource imgDetail = null,
                                ImageSource imgBtYes = null,
                                ImageSource imgBtYNo = null,
                                ImageSource imgBtCancel = null)
        {
            VICustomMessage dlg = new VICustomMessage(MainText, buttonsOpt, img, beep, title, btGOmsg, btLaterMsg, showCbDontShow, expanderTitle, expanderContent,
            btYesmsg, btNomsg, btCancelmsg, imgDetail, imgBtYes, imgBtYNo, imgBtCancel);

            Controller.SetDefaultWindowsOwner(dlg);
            Controller.ShowDialog(dlg);

            return dlg.DlgResult;
        }
        /// <summary>
        /// The numbered custom-button form: button 1 answers Yes (captioned Yes unless given),
        /// button 2 No and button 3 Cancel; iconMessage is the detail image.
        /// </summary>
        public static enDlgResult ShowDialog(string mainText, enButtonsOpt buttonsOpt, ImageSource img, bool beep,
                                string customBtn_2, string customBtn_3, ImageSource iconMessage, ImageSource iconBtn_1, ImageSource iconBtn_2,
                                string customBtn_1 = null, ImageSource iconBtn_3 = null)
        {
            // The custom captions reach the constructor as btYesmsg, btNomsg and btCancelmsg,
            // which it uses only when buttonsOpt is Custom; with any other option the standard
            // captions replace them. A null customBtn_1 becomes the Yes caption.
            return ShowDialog(mainText, buttonsOpt, img, beep, btYesmsg: customBtn_1 ?? Properties.Resources.String_Yes, btNomsg: customBtn_2,
                btCancelmsg: customBtn_3, imgDetail: iconMessage, imgBtYes: iconBtn_1, imgBtYNo: iconBtn_2, imgBtCancel: iconBtn_3);
        }
        /// <summary>
        /// DragMove throws unless the left button is pressed, so that is checked first.
        /// </summary>
        private void Brd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        //##############################################################################
        // properties
        //##############################################################################
        public ImageSource Img { get { return _img; } set { _img = value; } }
        /// <summary>
        /// Each ...Visib getter is recomputed from its backing value on every read; a null image or
        /// an empty text gives Collapsed.
        /// </summary>
        public Visibility ImgVisib
        {
            get
            {
                if (Img == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        public ImageSource ImgDetail { get { return _imgDetail; } set { _imgDetail = value; } }
        public ImageSource ImgBtNo { get { return _imgBtNo; } set { _imgBtNo = value; } }
        public Visibility ImgBtNoVisib
        {
            get
            {
                if (ImgBtNo == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        public ImageSource ImgBtYes { get { return _imgBtYes; } set { _imgBtYes = value; } }
        public Visibility ImgBtYesVisib
        {
            get
            {
                if (ImgBtYes == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        public ImageSource ImgBtCancel { get { return _imgBtCancel; } set { _imgBtCancel = value; } }
        public Visibility ImgBtCancelVisib
        {
            get
            {
                if (ImgBtCancel == null)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        public enButtonsOpt ButtonsOpt { get { return _btOpt; } set { _btOpt = value; } }
        public string btCancelMsg { get { return _btCancelMsg; } set { _btCancelMsg = value; } }
        /// <summary>
        /// Buttons are shown by caption, not by ButtonsOpt: a non-empty btCancelMsg alone makes
        /// this element visible.
        /// </summary>
        public Visibility btCancelVisib
        {
            get
            {
                if (!string.IsNullOrEmpty(btCancelMsg))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public string btNoMsg { get { return _btNoMsg; } set { _btNoMsg = value; } }
        public Visibility btNoVisib
        {
            get
            {
                if (!string.IsNullOrEmpty(btNoMsg))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public string btYesMsg { get { return _btYesMsg; } set { _btYesMsg = value; } }
        public Visibility btYesVisib
        {
            get
            {
                if (!string.IsNullOrEmpty(btYesMsg))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public string TitleMsg { get { return _title; } set { _title = value; } }
        public Visibility TitleVisib
        {
            get
            {
                if (!string.IsNullOrEmpty(TitleMsg))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public string MainTextMsg { get { return _mainText; } set { _mainText = value; } }
        public Visibility MainTextVisib
        {
            get
            {
                if (!string.IsNullOrEmpty(MainTextMsg))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public string ExpanderTile { get { return _exTitle; } set { _exTitle = value; } }
        public string ExpanderContent { get { return _exContent; } set { _exContent = value; } }
        /// <summary>
        /// The expander shows if either its title or its content is non-empty.
        /// </summary>
        public Visibility ExpanderVisib
        {
            get
            {
                if (!string.IsNullOrEmpty(ExpanderTile) || !string.IsNullOrEmpty(ExpanderContent))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public bool ShowCbDontShow { get { return _showCbDontShow; } set { _showCbDontShow = value; } }
        public bool CbDontShowIsChecked { get { return _CbDontShowIsChecked; } set { _CbDontShowIsChecked = value; } }
        /// <summary>
        /// Driven by the flag rather than by a text, so the checkbox appears only when the caller
        /// passes showCbDontShow as true.
        /// </summary>
        public Visibility CbDontShowVisib
        {
            get
            {
                if (ShowCbDontShow == false)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        //---------------------------------------------------------
        public string GoBtMsg { get { return _btGoMsg; } set { _btGoMsg = value; } }
        /// <summary>
        /// Go and Later do not depend on ButtonsOpt; each appears whenever its caption is
        /// non-empty.
        /// </summary>
        public Visibility GoBtMsgVisib
        {
            get
            {
                if (!string.IsNullOrEmpty(GoBtMsg))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        public string BtLaterMsg { get { return _btLaterMsg; } set { _btLaterMsg = value; } }
        public Visibility btLaterVisib
        {
            get
            {
                if (!string.IsNullOrEmpty(BtLaterMsg))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        //-------------------------------------------------
        public enDlgResult DlgResult { get { return _dlgResult; } set { _dlgResult = value; } }
        //#################################################################################
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Reports Cancel whatever ButtonsOpt is.
            DlgResult = enDlgResult.Cancel;
            Close();
        }

        private void BtNo_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = enDlgResult.No;
            Close();
        }

        private void BtYes_Click(object sender, RoutedEventArgs e)
        {
            // The Yes button's result depends on the option: OK for OK and OKCancel, and Yes for
            // YesNo, YesNoCancel and Custom. For None or any other value, DlgResult is left
            // unchanged before closing.
            switch (ButtonsOpt)
            {
                case enButtonsOpt.OK:
                case enButtonsOpt.OKCancel:
                    DlgResult = enDlgResult.OK;
                    break;
                case enButtonsOpt.YesNo:
                case enButtonsOpt.YesNoCancel:
                case enButtonsOpt.Custom:
                    DlgResult = enDlgResult.Yes;
                    break;
                default:
                    break;
            }

            Close();
        }

        private void BtGO_Click(object sender, RoutedEventArgs e)
        {
            // Go and Later report their own results, independent of ButtonsOpt.
            DlgResult = enDlgResult.Go;
            Close();
        }

        private void BtLater_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = enDlgResult.Later;
            Close();
        }
    }
}
