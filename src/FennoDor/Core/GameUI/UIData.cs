/*
 * Declares UIData, an empty class with no members.
 */
namespace FennoDor.Core.GameUI
{
    public class UIData
    {
    }
}
