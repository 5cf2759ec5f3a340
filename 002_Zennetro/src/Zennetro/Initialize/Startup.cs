/*
 * Entry point of the AutoCAD plug-in: AutoCAD calls Initialize when the assembly loads. Initialize
 * sets Controller to plug-in mode and hands it InitialStaff as a callback, which hooks document
 * and application events and builds the ribbon. If a drawing is already open, it also runs the
 * one-time welcome flow. The ribbon's buttons send command strings to the active document through
 * RibbonCommandHandler, and the ribbon is rebuilt when a watched system variable changes. Splash
 * shows a splash window on its own thread for three seconds.
 */
#region

using System;
using System.IO;
using Arsenal.Core.Utils;
using AcMulDoc = Autodesk.AutoCAD.ApplicationServices;
using ACRx = Autodesk.AutoCAD.Runtime;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using Autodesk.Windows;
using Zennetro.Service;
using Orientation = System.Windows.Controls.Orientation;
using dz;
using Zennetro.View;
#endregion

namespace Zennetro.Initialize
{
    public class Startup : ACRx.IExtensionApplication
    {
        #region Application

        /// <summary>
        /// Set once the welcome check has run, so later calls to InitializationAfterDocumentOpend
        /// do nothing.
        /// </summary>
        static bool scanProcessed = false;
        /// <summary>
        /// CreateRibbon sets this to the newest panel's toggle button; the welcome flow uses it, so
        /// the ribbon must be built first.
        /// </summary>
        public static RibbonToggleButton btPalletStatus;
        /// <summary>
        /// Id of the tab this plug-in adds when no existing tab matches; CreateRibbon also searches
        /// for this Id.
        /// </summary>
        const string _TelnotixTabId = "TELNOTIX_TAB_ID";
        public void Initialize()
        {
            Controller.IsDesktop = false;
            Controller.Initialization(true, () => InitialStaff());
            Controller.InitializeBson();
            // AutoCAD raises no DocumentCreated for the drawing already open at load.
            if (AcMulDoc.Core.Application.DocumentManager.MdiActiveDocument != null)
                InitializationAfterDocumentOpend();
        }
        public void Terminate()
        {
        }
        /// <summary>
        /// Reads MdiActiveDocument directly, so a document must be open when this runs.
        /// </summary>
        public static void InitialStaff()
        {
            #region Subscribe to events
            // This hooks only the document that is active at this moment; documents opened later
            // are hooked by DocumentCreated.
            AcMulDoc.Core.Application.DocumentManager.MdiActiveDocument.CommandWillStart += Events.activeDoc_CommandWillStart;//in dwg
            AcMulDoc.Core.Application.DocumentManager.DocumentToBeDeactivated += Events.callback_DocumentManager_DocumentActivationChanged;
            AcMulDoc.Core.Application.QuitWillStart += Events.callback_QuitWillStart;
            AcMulDoc.Core.Application.DocumentManager.DocumentToBeDestroyed += Events.DocumentManager_DocumentToBeDestroyed;
            AcMulDoc.Core.Application.DocumentManager.DocumentCreated += Events.DocumentManager_DocumentCreated;
            #endregion

            InitializeRibbon();
        }
        public static void InitializationAfterDocumentOpend()
        {
            if (scanProcessed == false)
            {
                bool showWelcome = true;
               
                // The welcome dialog is skipped only when a settings file exists and records that
                // the welcome was already shown.
                if ((System.IO.File.Exists(Controller.SettingsFilePath)) && Controller.SettingsLocal.WelcomeShown)
                {
                    showWelcome = false;
                }
                    

                if(showWelcome == true)
                {

                    var answer = VICustomMessage.ShowDialog(fa.DL(), enButtonsOpt.None, fa.CS().GetImageFromRD(190), false, fa.Dl(), fa.DM(), fa.Dm());
                        
                    // On Go in plug-in mode, the palette is created and shown and its ribbon
                    // toggle checked before the notebook at the system location is opened.
                    if (answer == enDlgResult.Go)
                    {
                        if(!Controller.IsDesktop)
                        {
                            Controller.CreatePalette();
                            btPalletStatus.IsChecked = true;
                            Controller._paletteBrowser.Visible = true;
                        }
                        var _notefilePath = Path.Combine(Controller.GetTelnotixSystemLocation, fa.DN());

                        Controller._vmPalette.OpenNotebook(_notefilePath);
                    }
                    // WelcomeShown is set only in plug-in mode, so in desktop mode the welcome is
                    // not marked as shown; the settings file is saved either way.
                    if(!Controller.IsDesktop)
                    {
                        Controller.SettingsLocal.WelcomeShown = true;
                    }
                    Controller.SettingsLocal.SaveSettingsFile();
                }
                scanProcessed = true;
            }
        }
        /// <summary>
        /// If the ribbon does not exist yet, building waits for ComponentManager.ItemInitialized.
        /// In both paths the system-variable handler is attached, so the ribbon can be rebuilt
        /// later.
        /// </summary>
        public static void InitializeRibbon()
        {
            //create ribbon if it does not exist
            if (ComponentManager.Ribbon == null)
            {
                ComponentManager.ItemInitialized += ComponentManager_ItemInitialized;
                AcMulDoc.Core.Application.SystemVariableChanged += Application_SystemVariableChanged;
                return;
            }
            CreateRibbon();
            AcMulDoc.Core.Application.SystemVariableChanged += Application_SystemVariableChanged;
        }
        static void Application_SystemVariableChanged(object sender, AcMulDoc.SystemVariableChangedEventArgs e)
        {
            // Rebuilds the ribbon when the lower-cased name of the changed variable equals the one
            // from fa.Dn(); each rebuild adds another panel to the tab.
            if (e.Name.ToLower() == fa.Dn())
                CreateRibbon();
        }
        static void ComponentManager_ItemInitialized(object sender, RibbonItemEventArgs e)
        {
            // ItemInitialized can fire before the ribbon exists; the handler waits for a non-null
            // ribbon, builds the ribbon once and then unsubscribes.
            if (ComponentManager.Ribbon == null)
                return;
            CreateRibbon();
            ComponentManager.ItemInitialized -= ComponentManager_ItemInitialized;
        }

        /// <summary>
        /// Adds the panel only to the first tab whose AutomationName or Id matches. If no tab
        /// matches, the plug-in's own tab is added first. Each call adds a new panel.
        /// </summary>
        public static void CreateRibbon()
        {
            foreach (RibbonTab ribTab in ComponentManager.Ribbon.Tabs)
            {
                if (ribTab.AutomationName == fa.DO() || ribTab.Id == _TelnotixTabId)
                {
                    //Add Pallet Status Button
                    RibbonPanelSource panelSource = new RibbonPanelSource();
                    panelSource.Title = fa.Do();
                    RibbonPanel panel = new RibbonPanel();
                    panel.Source = panelSource;
                    ribTab.Panels.Add(panel);

                    //Pallet Status Button
                    btPalletStatus = new RibbonToggleButton();
                    btPalletStatus.Text = fa.CS();
                    btPalletStatus.ShowText = true;
                    btPalletStatus.ShowImage = true;
                    btPalletStatus.Size = RibbonItemSize.Large;
                    btPalletStatus.Image = fa.DP().GetImageFromRD(32);
                    btPalletStatus.LargeImage = fa.DP().GetImageFromRD(32);
                    btPalletStatus.Orientation = Orientation.Vertical;
                    btPalletStatus.CommandParameter = fa.Dp();
                    btPalletStatus.CommandHandler = new RibbonCommandHandler();
                    btPalletStatus.ToolTip = BindToolTip(fa.CS(), fa.DQ(), fa.CS(), fa.CS().GetBitmapFromRD(100));

                    // add button to panel
                    panelSource.Items.Add(btPalletStatus);

                    //Add Another Buttons
                    ATButtons(ribTab, panelSource);

                    //makes tab active
                    if (Controller._firstInitializing)
                    {
                        ribTab.IsActive = true;
                    }
                    return;
                }
            }
            // Adds the plug-in tab titled by fa.DO() and calls itself once more; the second pass
            // finds the new tab by _TelnotixTabId and builds the panel there.
            ComponentManager.Ribbon.Tabs.Add(new RibbonTab { Id = _TelnotixTabId, Title = fa.DO() });
            CreateRibbon();
        }

        /// <summary>
        /// Adds a row panel of three image-only buttons; each RibbonRowBreak starts a new row, so
        /// the buttons stack vertically.
        /// </summary>
        public static void ATButtons(RibbonTab ribTab, RibbonPanelSource pSource)
        {
            RibbonRowPanel rowPanel = new RibbonRowPanel();
            pSource.Items.Add(rowPanel);

            //Settings Button
            RibbonButton btOption =
                BindButton(null, fa.cf().GetImageFromRD(16), fa.Dq());
            btOption.ToolTip = BindToolTip(fa.DR(), fa.Dr(),
                    fa.Dq(), fa.cf().GetBitmapFromRD(100));
                rowPanel.Items.Add(btOption);

            rowPanel.Items.Add(new RibbonRowBreak());

            //Quiz Button
            RibbonButton btQuiz =
                BindButton(null, fa.DS().GetImageFromRD(16), fa.Ds());
            btQuiz.ToolTip = BindToolTip(fa.DT(), fa.Dt(),
                    fa.Ds(), fa.DS().GetBitmapFromRD(100));
            rowPanel.Items.Add(btQuiz);

            rowPanel.Items.Add(new RibbonRowBreak());

            //Share Button
            RibbonButton btShare =
                BindButton(null, fa.DU().GetImageFromRD(16), fa.Du());
            
            btShare.ToolTip = BindToolTip(fa.DV(), fa.Dv(), fa.Du(),  
                fa.CS().GetBitmapFromRD(100));

            rowPanel.Items.Add(btShare);


        }
        /// <summary>
        /// A null text hides the label and lays the button out horizontally. Images under 28 units
        /// high give a Standard button and taller ones a Large button. The command string gets
        /// fa.Bc() appended before it is sent.
        /// </summary>
        static RibbonButton BindButton(string text, ImageSource img, string command)
        {
            RibbonButton result = new RibbonButton();
            result.Text = text;
            result.ShowText = text != null;
            result.ShowImage = true;
            result.Image = img;
            result.LargeImage = img;
            result.Size = (img.Height < 28) ? RibbonItemSize.Standard : RibbonItemSize.Large;
            result.Orientation = text == null ? Orientation.Horizontal : Orientation.Vertical;
            result.HelpSource = new Uri(Controller.HelpFile, UriKind.RelativeOrAbsolute);
            result.IsToolTipEnabled = true;
            result.CommandParameter = command + fa.Bc();
            result.CommandHandler = new RibbonCommandHandler();
            return result;
        }

        /// <summary>
        /// The expanded image is set only when a bitmap is given; otherwise the tooltip shows
        /// title, content and command alone.
        /// </summary>
        static RibbonToolTip BindToolTip(string title, string content, string command, System.Drawing.Bitmap img)
        {
            RibbonToolTip tt = new RibbonToolTip();
            tt.Title = title;
            tt.Content = content;
            tt.Command = command;
            if (img != null)
            {
                tt.ExpandedImage = img.GetBitmapImage();
            }
            return tt;
        }

        #endregion Application

        /// <summary>
        /// Shared handler for every ribbon button here. It always reports the command as
        /// executable, and its CanExecuteChanged accessors discard subscribers because that state
        /// never changes.
        /// </summary>
        public class RibbonCommandHandler : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public void Execute(object parameter)
            {
                // Only a RibbonButton parameter runs anything. Its CommandParameter string is sent
                // to the active document's command line with activation and echo on, and without
                // wrapping up an inactive document.
                RibbonButton button = parameter as RibbonButton;
                if (button == null)
                    return;
                AcMulDoc.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute((string)button.CommandParameter, true, false, true);
            }
        }

        public class Splash
        {
            System.Threading.Thread _splashThread;
            public void BeginWaiting()
            {
                // WPF windows need an STA thread; marking the thread as background lets the
                // process exit without waiting for it.
                _splashThread = new System.Threading.Thread(new System.Threading.ThreadStart(RunThread));
                _splashThread.IsBackground = true;
                _splashThread.SetApartmentState(System.Threading.ApartmentState.STA);
                _splashThread.Start();
            }
            public void RunThread()
            {
                SplashScreen splashScreen = new SplashScreen(false);
                splashScreen.Show();
                // Waits three seconds on the splash thread while its dispatcher runs, so the window
                // is drawn; BeginWaiting returns at once.
                var frame = new System.Windows.Threading.DispatcherFrame();
                new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(3), System.Windows.Threading.DispatcherPriority.Normal, (s, e) => frame.Continue = false, splashScreen.Dispatcher);
                System.Windows.Threading.Dispatcher.PushFrame(frame);
                // Closes the window once the timer's first tick ends the frame; the thread then
                // finishes.
                splashScreen.Close();
            }
        }
    }
}
