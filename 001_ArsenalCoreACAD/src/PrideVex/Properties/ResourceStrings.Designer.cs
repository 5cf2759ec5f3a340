using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace PrideVex.Properties
{
    /// <summary>
    ///   Clase de recurso fuertemente tipado, para buscar cadenas traducidas, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    internal class ResourceStrings
    {
      private static ResourceManager resourceMan;
      private static CultureInfo resourceCulture;

      internal ResourceStrings()
      {
      }

      /// <summary>
      ///   Devuelve la instancia de ResourceManager almacenada en caché utilizada por esta clase.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      internal static System.Resources.ResourceManager ResourceManager
      {
        get
        {
          if (resourceMan == null)
            resourceMan = new System.Resources.ResourceManager("A.A", typeof (ResourceStrings).Assembly);
          return resourceMan;
        }
      }

      /// <summary>
      ///   Reemplaza la propiedad CurrentUICulture del subproceso actual para todas las
      ///   búsquedas de recursos mediante esta clase de recurso fuertemente tipado.
      /// </summary>
      [EditorBrowsable(EditorBrowsableState.Advanced)]
      internal static CultureInfo Culture
      {
        get => resourceCulture;
        set => resourceCulture = value;
      }

      /// <summary>
      ///   Busca un recurso de tipo System.Drawing.Bitmap adaptado.
      /// </summary>
      internal static Bitmap BitmapOne()
      {
        return (Bitmap) ResourceManager.GetObject(ba.bo.A(), resourceCulture);
      }

      /// <summary>
      ///   Busca un recurso de tipo System.Drawing.Bitmap adaptado.
      /// </summary>
      internal static Bitmap BitmapTwo()
      {
        return (Bitmap) ResourceManager.GetObject(ba.bo.a(), resourceCulture);
      }

      /// <summary>
      ///   Busca un recurso de tipo System.Drawing.Bitmap adaptado.
      /// </summary>
      internal static Bitmap BitmapThree()
      {
        return (Bitmap) ResourceManager.GetObject(ba.bo.B(), resourceCulture);
      }

      /// <summary>
      ///   Busca un recurso de tipo System.Drawing.Bitmap adaptado.
      /// </summary>
      internal static Bitmap BitmapFour()
      {
        return (Bitmap) ResourceManager.GetObject(ba.bo.b(), resourceCulture);
      }

      /// <summary>
      ///   Busca un recurso de tipo System.Drawing.Bitmap adaptado.
      /// </summary>
      internal static Bitmap BitmapFive()
      {
        return (Bitmap) ResourceManager.GetObject(ba.bo.C(), resourceCulture);
      }
    }
}
