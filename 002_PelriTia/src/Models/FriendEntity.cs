namespace PelriTia.Models
{
}
