/*
 * Declares view-model enums for drawing mode, audio playback state and item template choice.
 */
namespace Zennetro.ViewModel
{
    public enum DrwingType
    {
        /// <summary>
        /// Nothing takes value 0, so each shape here sits one higher than in CanvasType, and
        /// casting between the two by number shifts the shape.
        /// </summary>
        Nothing,
        FreeHand,
        Poligon,
        Rectangle,
        Circle,
        Arrow,
        Text,
        Image
    }
    public enum StateAudio { Stoped, Playing, Paused, Recording }


    public enum ItemTemplateType
    {
        Template1 = 0,
        Template2= 1,
        Template3= 2,
    }
}
