/*
 * Concrete item type for LoopListControl; it adds nothing to LoopListItemBase.
 */
namespace FennoDor.Core.GameUI.TemplateControl.LoopList
{
    public class LoopListControlItem : LoopListItemBase
    {
    }
}
