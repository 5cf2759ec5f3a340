using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;

namespace ArsenalCoreACAD.Overulle;

///<summary>
/// Grip do tipo trigger que executa TriggerAction quando ativado.
///</summary>
public class GripTrigger : CustonGrip
{
    public GripTrigger()
    {
        // Marks the grip as a trigger, so activating it calls OnHotGrip instead of starting a
        // drag.
        TriggerGrip = true;
        // Without an assigned action, activating the grip reports failure.
        TriggerAction = () => ReturnValue.Failure;
    }

    private Func<GripData.ReturnValue> triggerAction;
    public Func<GripData.ReturnValue> TriggerAction
    {
        get
        {
            return triggerAction;
        }
        set
        {
            triggerAction = value;
        }
    }

    /// <summary>
    /// Erm aparentemente aqui que se acessa a propriedade TriggerGrip do gripdata
    /// </summary>
    public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
    {
        // Throws if TriggerAction was set to null.
        return TriggerAction();
    }


}
