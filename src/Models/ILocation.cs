/*
 * Declares an asynchronous lookup of the device's current coordinates.
 */
using System.Threading.Tasks;
using DriverApp.Models;

namespace DriverApp.Models
{
    public interface ILocation
    {
        Task<Coordinates> MyLocation();
    }
}
