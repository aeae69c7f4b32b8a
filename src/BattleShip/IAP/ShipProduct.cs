/*
 * Sells a ship as a special offer. On purchase it saves unlocked default stats under the ship's
 * name, then updates the shop garage if that garage lists the ship.
 */
using UnityEngine;

using WelbeVel.IAP.Products;
using WelbeVel.Garage;
using WelbeVel.Serialize;

using WelbeVel.IAP.SpecialOffers;

namespace BattleShip.IAP
{
    public class ShipProduct : DefaultProduct, ISpecialOffer
    {
        public string Discount
        {
            get
            {
                // Fixed text shown for the offer, not computed from any price.
                return "50%";
            }
        }

        [Header("Ship")]
        public string ShipName;

        protected override void ProductPurchase()
        {
            ShipStats shipStats = CharacterShip.CreateDefaultShipsStats(true);
            shipStats.Unlocked = true;

            // Stats are stored as XML under ShipName plus "_Stats"; a ship named Cruiser is stored
            // at key Cruiser_Stats.
            SecurePlayerPrefs.SetString(ShipName + "_Stats", SerializeToString.XmlSerializeToString(shipStats));
            ZPlayerPrefs.Save();

            var garage = (GarageMenu)ItemSelect<GaragePlayer>.GetInstance("Shop");

            if(garage != null)
            {
                var id = garage.Items.FindIndex(x => x.ShipID == ShipName);

                if (id != -1)
                {
                    garage.ItemPurchased(id);
                    garage.Items[id].ShipStatsChanged();
                }
            }  
        }
    }
}
