namespace Zennetro.Properties {


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Telnotix.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap Image1 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject(dz.fa.DB(), resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Image2 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject(dz.fa.Db(), resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Image3 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject(dz.fa.DC(), resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Image4 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject(dz.fa.Dc(), resourceCulture)));
            }
        }

        internal static string String_OK => "OK";
        internal static string String_Cancel => "Cancel";
        internal static string String_Yes => "Yes";
        internal static string String_No => "No";
    }
}
