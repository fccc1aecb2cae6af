/*
 * Names a list type for ServiceItem entries, built on BasicObjectList.
 */
using MibeNo;
namespace PelriTia.Models;

public class ServicesModel : BasicObjectList<ServiceItem>;
