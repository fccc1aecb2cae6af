/*
 * Photo source options: take a new photo or choose one.
 */
namespace PelriTia.Views.Account;

enum PhotoChoice
{
    Take,
    Choose,
}
