/*
 * Inventory item type that adds nothing to the base pointer handling.
 */
namespace Interfaces.Inventory
{
    public class ClickableInventoryObject : InventoryObject
    {
    }
}
