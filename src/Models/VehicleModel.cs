/*
 * A vehicle with its check type, trailer relationship and ChecklistTemplate number; both enums
 * default to their first members, Disabled and None.
 */
namespace DriverApp.Models
{
    public enum VehicleCheckTypeEnum { Disabled, Vehicle, Trailer}
    public enum TrailerEnum { None, CanHaveTrailer, IsTrailer }

    public class VehicleModel : BaseModel
    {
        public VehicleCheckTypeEnum VehicleType { get; set; }
        public TrailerEnum TrailerType { get; set; }
        public int ChecklistTemplate { get; set; }
    }
}
