/*
 * Passenger type contract: id, name, description, whether ID is required, seat and passenger
 * counts, an Order value and extra ID details.
 */
using System.ComponentModel.DataAnnotations;
namespace PelriTia.Models;

public interface IPassengerTypeReponseEntity
{
    string Id { get; set; }
    string Name { get; set; }
    string Description { get; set; }
    bool RequiresId { get; set; }
    int Seats { get; set; }
    int Passengers { get; set; }
    int Order { get; set; }
    PassengerTypeIdEntity ExtraId { get; set; }
}
