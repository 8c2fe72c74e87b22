/*
 * Serialisable shop item row: product id, order, name, price, unlock condition and int flags for
 * default unlock and equip.
 */
using Dalmevia;

namespace Dalmevia
{
    [System.Serializable]
    public class Balls_bounce_blast_itemRowData : VRowData
    {
        public int productID;
        public int productOrder;
        public string productName;
        public int productPrice;
        public int unlockCondition;
        public int isUnlockDefault;
        public int isEquipDefault;
    }
}
