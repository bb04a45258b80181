namespace TalroRen
{
    /// <summary>
    /// Holds the delivery shown on the completed delivery notes page.
    /// </summary>
    public class Ddtpage_esitate_viewModel
    {
        /// <summary>
        /// Null until other code assigns it.
        /// </summary>
        public Deliveries currDelivery { get; set; }

        /// <summary>
        /// The page's client alone, as the list the bottom bar's map opens.
        /// </summary>
        public System.Collections.Generic.List<Deliveries> list { get; set; }

        public Ddtpage_esitate_viewModel()
        { }
    }
}
