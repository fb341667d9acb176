/*
 * Abstract layer over FlowItem that adds no members; both constructors just forward the manager,
 * and any stored ID and code, to the base.
 */
namespace Brisalin.LANLEVO.Basics.FlowSetting
{
    /// <summary>
    /// 流程元素的基类型
    /// </summary>
    public abstract class FlowItemEx : FlowItem
    {
        internal FlowItemEx(ItemManager manager) : base(manager)
        {
        }

        internal FlowItemEx(ItemManager manager, int itemID, string itemCode)
            : base(manager, itemID, itemCode)
        {
        }
    }
}
