/*
 * Holds one Deliveries value that callers read and set, with no other logic.
 */
namespace TalroRen
{
    public class Detailpage_esitate_viewModel
    
    {





        public Detailpage_esitate_viewModel()
        {
        }

        /// <summary>
        /// Stays null until a caller assigns it, because the constructor leaves it unset.
        /// </summary>
        public Deliveries currDelivery { get; set; }
        
    }
}
