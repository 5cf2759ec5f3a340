using System;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Zennetro.ViewModel;

namespace Zennetro.Service
{
    /// <summary>
    /// The AutoCAD document and application events that the plug-in subscribes at start-up.
    /// </summary>
    public static class Events
    {
        static readonly string[] ownCommands = typeof(Commands).GetMethods()
            .SelectMany(m => m.GetCustomAttributes(typeof(CommandMethodAttribute), false))
            .Select(a => ((CommandMethodAttribute)a).GlobalName.ToUpperInvariant()).ToArray();

        /// <summary>
        /// A slide only shown over the drawing is closed when a drawing command starts, so the
        /// command works on the drawing; one in edit mode stays, since its commands draw into it.
        /// The plug-in's own commands handle the slide themselves.
        /// </summary>
        public static void activeDoc_CommandWillStart(object sender, CommandEventArgs e)
        {
            if (Controller._vmSlide != null && !Controller._vmSlide.IsEditMode && !ownCommands.Contains(e.GlobalCommandName.ToUpperInvariant()))
                Controller._vmSlide.Cancel();
        }

        /// <summary>
        /// The shown slide belongs to the drawing being left: it is closed while that drawing is
        /// still active, so changes made in edit mode can be applied to it first.
        /// </summary>
        public static void callback_DocumentManager_DocumentActivationChanged(object sender, DocumentCollectionEventArgs e)
        {
            Controller._vmSlide?.Cancel();
        }

        /// <summary>
        /// AutoCAD is closing: the open notebooks are closed (each asks to save) and the working
        /// copies removed; AutoCAD's quit cannot be cancelled from here.
        /// </summary>
        public static void callback_QuitWillStart(object sender, EventArgs e)
        {
            Controller.QuitProgram(false);
        }

        /// <summary>
        /// A slide shown on the drawing that closes is closed with it.
        /// </summary>
        public static void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            if (Controller._vmSlide?.Context is VMContextCAD cad && cad.CurrentDoc == e.Document)
                Controller._vmSlide.Cancel();
        }

        /// <summary>
        /// A drawing opened after start-up gets the command hook, and the first one of the session
        /// brings the welcome dialog.
        /// </summary>
        public static void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            e.Document.CommandWillStart += activeDoc_CommandWillStart;
            Zennetro.Initialize.Startup.InitializationAfterDocumentOpend();
        }
    }
}
