/*
 * Item behaviour tracking a count that can grow without limit but is clamped at zero on removal.
 */
namespace Modules.Inventory
{
    public class Stackable : BaseItemBehaviour
    {
        private int quantity = 0;
        
        public int Quantity { get => quantity; set => quantity = value; }
        
        public void AddQuantity(int quantity)
        {
            this.quantity += quantity;
        }

        public void RemoveQuantity(int quantity)
        {
            this.quantity -= quantity;
            // Removing 5 from a quantity of 3 gives 0, not -2.
            if(this.quantity < 0)
                this.quantity = 0;
        }
    }
}
