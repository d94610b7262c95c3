/*
 * Animated UI component that reports the Control component type.
 */
namespace FennoDor.Core.GameUI
{
    public abstract class UIAnimationControlBase : UIAnimationComponent
    {
        public override UIComponentType Type => UIComponentType.Control;
    }
}
