/*
 * Declares model enums for stroke style, note kind, animation speed, canvas shape and text font.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Zennetro.Model
{
    public enum enStrockLine {
        Solid,
        Dashes,
        Dotted
    }
    public enum enNoteType {
        Anonymous, User, Local, SlideOnly


    }
    public enum enAnimationSpeed {
        Slow, Medium, Fast, None


    }
    public enum CanvasType
    {
        FreeHand ,
        Poligon ,
        Rectangle ,
        Circle ,
        Arrow ,
        Text ,
        Image
    }

    public enum enTextFont {
        /// <summary>
        /// Each Description holds the full font name where the member name is shortened, so Times
        /// carries "Times New Roman".
        /// </summary>
        [Description("Arial")]
        Arial,
        [Description("Times New Roman")]
        Times,
        [Description("Comic Sans MS")]
        Comic,
        [Description("Segoe Script")]
        Freestyle
    }
}
