/*
 * Declares a Commands class whose only member is a constructor that does nothing.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace ArsenalCoreACAD.Service
{
    public class Commands
    {
        public Commands()
        { 
        }
    }
}
