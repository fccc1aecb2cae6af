using PelriTia.Helpers;

namespace PelriTia.Models
{
    public class BusStopDepartureModel : BusStopModel
    {
        /// <summary>
        /// defines the source of the next stop information. API = API and SCHEDULE
        /// </summary>
        public FeedSource? Source { get; set; }
        /// <summary>
        /// last departure item
        /// </summary>
        public BusStopDepartureItemModel? LastDeparture { get; set; }
        /// <summary>
        /// next departure item
        /// </summary>
        public BusStopDepartureItemModel? NextDeparture { get; set; }
        /// <summary>
        /// Outputs if the departure time is on a bank holiday
        /// </summary>
        public bool? IsBankHoliday { get; set; }
        /// <summary>
        /// list of service items
        /// </summary>
        public List<BusStopDepartureItemModel>? Items { get; set; } = new List<BusStopDepartureItemModel>();
    }
}
