namespace PelriTia.Models;

/// <summary>
/// Base interface for models that serve as optional carousel items
/// </summary>
public interface IBaseOptionItemModel
{
    /// <summary>
    /// Description of the item
    /// </summary>
    string Description { get; set; }
    
    /// <summary>
    /// The id of the item
    /// </summary>
    string Id { get; set; }
    
    /// <summary>
    /// Name of the item
    /// </summary>
    string Name { get; set; }
}
