using System;
using Autodesk.AutoCAD.ApplicationServices;

namespace Zennetro.Service
{
    /// <summary>
    /// The AutoCAD document and application events that the plug-in subscribes at start-up.
    /// </summary>
    public static class Events
    {
        public static void activeDoc_CommandWillStart(object sender, CommandEventArgs e)
        {
        }

        public static void callback_DocumentManager_DocumentActivationChanged(object sender, DocumentCollectionEventArgs e)
        {
        }

        /// <summary>
        /// AutoCAD is closing: the open notebooks are closed (each asks to save) and the working
        /// copies removed; AutoCAD's quit cannot be cancelled from here.
        /// </summary>
        public static void callback_QuitWillStart(object sender, EventArgs e)
        {
            Controller.QuitProgram(false);
        }

        public static void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
        }
    }
}
