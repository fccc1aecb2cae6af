/*
 * Keeps favourite stops by ATCO code and favourite services by a string code; each add or remove
 * call returns a string list.
 */
namespace PelriTia.Services
{
    public interface IFavouritesService
    {
        List<string> Stops();
        List<string> Services();
        // Stops
        List<string> AddStop(string atcocode);
        List<string> RemoveStop(string atcocode);
        // Services
        List<string> AddService(String tmc);
        List<string> RemoveService(String tmc);

        
    }
}
