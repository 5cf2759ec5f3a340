/*
 * Base model for a context attached to a slide, holding a file reference both as an absolute path
 * and as a path relative to the notebook database, and resolving to whichever one exists. The
 * absolute path is stored with placeholder tokens: the setter swaps machine-specific folders for
 * tokens and the getter expands them again. The parent chain runs SlideParent, then NoteParent,
 * then NotebookParent, so FullRelativePath and FilePath need SlideParent to be set.
 */
using Autodesk.AutoCAD.ApplicationServices;
using LiteDB;
using System;
using System.IO;
using System.Windows;
using Zennetro.Service;
using Zennetro.Service.ALiteDB;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using ArsenalCoreACAD.Utils;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Arsenal.Core.Utils;

namespace Zennetro.Model
{
    public class MDContextBase
    {
        /// <summary>
        /// Two levels above the roaming application data folder. For example,
        /// C:\Users\someone\AppData\Roaming gives C:\Users\someone, the value that the
        /// [%TelnotixDir%] token stands for.
        /// </summary>
        private string _telnotixDir = Path.GetDirectoryName(Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)));

        public Guid Id { get; set; }

        private string GetUserName()
        {
            dynamic pref = Application.Preferences;
            return pref.Files.TemplateDrawingLocation;
        }

        /// <summary>
        /// Tokenized form of the path; it is the persisted one, while AbsoluteFilePath is ignored
        /// by the mapper.
        /// </summary>
        public string _absoluteFilePath { get; set; }
        [BsonIgnore]
        public string AbsoluteFilePath
        {
            get
            {
                string temp = _absoluteFilePath;

                if (!Controller.IsDesktop)
                {
                    // The user token is expanded only outside desktop mode, mirroring the setter;
                    // a null stored path stays null.
                    temp = temp?.Replace("[%UserName%]", GetUserName());
                }

                temp = temp?.Replace("[%TelnotixDir%]", _telnotixDir);

                return temp;
            }
            set 
            {
                _absoluteFilePath = value;

                if (!Controller.IsDesktop)
                {
                    // The user replacement runs before the directory replacement. Reading back
                    // then returns the expanded path, while _absoluteFilePath keeps the
                    // placeholders.
                    _absoluteFilePath = _absoluteFilePath?.Replace(GetUserName(), "[%UserName%]");
                }

                _absoluteFilePath = _absoluteFilePath?.Replace(_telnotixDir, "[%TelnotixDir%]");

            }
        }

        public string RelativeFilePath { get; set; }
        [BsonIgnore]
        public string FilePath
        {
            get 
            {
                // The absolute path is used only if that file exists on this machine; otherwise
                // the relative path is used, which may itself be null.
                if (AbsoluteFilePath != null && File.Exists(AbsoluteFilePath))
                    return AbsoluteFilePath;
                else
                    return FullRelativePath;
            }
        }
        [BsonIgnore]
        public string FullRelativePath 
        {
            get
            {
                // Example: a notebook at D:\Notes\book.nodb with RelativeFilePath ..\plans\a.dwg
                // resolves to D:\plans\a.dwg.
                string toAppend = Path.GetDirectoryName(NotebookParent.DBFilePath) + "\\";
                if (RelativeFilePath != null)
                {
                    return Path.GetFullPath(toAppend + RelativeFilePath);
                }
                else
                {
                    return null;
                }
            }
        }
        [BsonIgnore]
        public virtual string ContextType
        {
            get
            {
                return "Base";
            }
        }
        [BsonIgnore]
        public MDNotebook NotebookParent
        {
            get { return NoteParent.Notebook; }
        }
        [BsonIgnore]
        public MDNote NoteParent
        {
            get { return SlideParent.Parent; }
        }
        [BsonIgnore]
        public MDSlide SlideParent { get; set; }
        public string BackgroundColorCode { get; set; }

        public MDContextBase()
        {
           
        }

        public MDContextBase(MDSlide parent)
        {
            Id = System.Guid.NewGuid();
            SlideParent = parent;
        }

        public virtual void DeleteFromDb()
        {

        }

        public virtual MDContextBase Clone(bool forEdition)
        {
            MDContextBase obj = new MDContextBase();
            Clone(obj);
            return obj;
        }

        /// <summary>
        /// Copies the stored tokenized path directly, bypassing the setter; Id and SlideParent are
        /// not copied.
        /// </summary>
        public virtual void Clone(MDContextBase clone)
        {
            clone._absoluteFilePath = _absoluteFilePath;
            clone.RelativeFilePath = RelativeFilePath;
            clone.BackgroundColorCode = BackgroundColorCode;
        }
    }
}
