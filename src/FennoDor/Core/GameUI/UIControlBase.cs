/*
 * Non-animated UI component that reports the Control component type.
 */
namespace FennoDor.Core.GameUI
{
    public abstract class UIControlBase : UIComponent
    {
        public override UIComponentType Type => UIComponentType.Control;
    }
}
