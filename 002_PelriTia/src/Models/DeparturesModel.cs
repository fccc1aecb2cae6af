/*
 * Names a list type for bus stop departure items, built on BasicObjectList.
 */
using Microsoft.Maui.Maps;

namespace PelriTia.Models;

public class DeparturesModel : BasicObjectList<BusStopDepartureItemModel>;
